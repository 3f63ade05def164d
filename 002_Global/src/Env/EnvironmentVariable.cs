/*
 * An immutable record of one variable's name, value and target scope, used to describe a single
 * write in batch setting.
 */
using System;

namespace Global.Env
{
    public class EnvironmentVariable
    {
        public string Name { get; }
        public string Value { get; }
        public EnvironmentVariableTarget Target { get; }

        public EnvironmentVariable(string name, string value, EnvironmentVariableTarget target)
        {
            Name = name;
            Value = value;
            Target = target;
        }
    }
}
