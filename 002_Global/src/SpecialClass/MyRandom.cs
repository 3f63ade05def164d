using System;

namespace Global.SpecialClass
{
    /// <summary>
    /// A Random that several threads may share.
    /// </summary>
    public class MyRandom
    {
        private readonly Random _random;

        public MyRandom(int seed)
        {
            _random = new Random(seed);
        }

        public int GetNext()
        {
            lock (_random)
                return _random.Next();
        }

        public int GetNext(int minValue, int maxValue)
        {
            lock (_random)
                return _random.Next(minValue, maxValue);
        }
    }
}
