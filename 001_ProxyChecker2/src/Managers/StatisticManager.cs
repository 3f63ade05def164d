/*
 * Chooses a route through an analysis graph for each proxy, pools proxies by route, and hands them
 * out to filters, using recorded demand and cost statistics. GetData turns each filter into
 * AnalizeData. Calculate scores every graph route per proxy with GetBestWay, weighing route
 * weights against recorded excess and importance. Correct files the chosen proxies under route
 * names, and Spread serves a filter from those pools while recording demand and served counts. A
 * timer copies expense values onto relation weights every three seconds, so route choice reflects
 * the latest costs.
 */
using CommonTypes;
using NLog;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Properties;
using ProxyChecker2.StatisticAnalizer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace ProxyChecker2.Managers
{
    public class StatisticManager
    {
        /// <summary>
        /// Mutable name/count pair used as a per-Calculate working copy of importance, so
        /// GetBestWay can spend it down without touching _importance.
        /// </summary>
        public class NamedValue
        {
            public string Name { get; set; }
            public int Value { get; set; }
        }

        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Demand history keyed by filter name; AddImportanceValue and Spread append to it, and
        /// GetBestWay adds entries for filter names it has not seen.
        /// </summary>
        private readonly List<StatisticCost> _importance = new List<StatisticCost>();
        /// <summary>
        /// One cost entry per relation name, created in Default; AddExpensesValue can only record
        /// against names already here.
        /// </summary>
        private readonly List<StatisticCost> _expenses = new List<StatisticCost>();
        /// <summary>
        /// Excess table with one row per graph route, in the same order as _graph.Ways; each row
        /// holds StatisticCost entries keyed by filter name.
        /// </summary>
        private AnalizeTable _excess;
        private readonly Timer _timerUpdateExpenses = new Timer();
        private readonly AnalizeGraph _graph = new AnalizeGraph();
        private readonly List<NamedValue> _values = new List<NamedValue>();
        /// <summary>
        /// Proxy pools keyed by the Data name of the route that was chosen for them; filled by
        /// Correct and drained by Spread.
        /// </summary>
        private readonly SortedDictionary<string, List<ProxyData>> _aliveDict = new SortedDictionary<string, List<ProxyData>>();

        public StatisticManager()
        {
            // Default must run first: it creates the expense entries the timer looks up and sizes
            // _excess, which GetBestWay indexes by route position.
            Default();
            InitTimers();
        }

        private void InitTimers()
        {
            _timerUpdateExpenses.AutoReset = true;
            // Interval is in milliseconds, so weights are refreshed every 3 seconds, repeatedly,
            // because AutoReset is true.
            _timerUpdateExpenses.Interval = 3000;
            _timerUpdateExpenses.Elapsed += TimerUpdateExpenses_Elapsed;
            _timerUpdateExpenses.Enabled = true;
            _timerUpdateExpenses.Start();
        }

        private void TimerUpdateExpenses_Elapsed(object sender, ElapsedEventArgs e)
        {
            foreach (AnalizeNode node in _graph.Nodes)
            {
                foreach (AnalizeRelation relation in node.Relations)
                {
                    // A relation whose name has no expense entry keeps its current weight.
                    int index = _expenses.FindIndex(p => p.Name == relation.Name);
                    if (index >= 0)
                    {
                        relation.Weight = _expenses[index].Value;
                    }
                }
            }
        }

        private void Default()
        {
            foreach (AnalizeNode node in _graph.Nodes)
            {
                foreach (AnalizeRelation relation in node.Relations)
                {
                    // Expense entries are matched by name only, so relations that share a name
                    // share one entry.
                    _expenses.Add(new StatisticCost() { Name = relation.Name });
                }
            }
            _excess = new AnalizeTable(_graph.Ways.Count);
        }

        private static AnalizeData GetData(Filter rule)
        {
            // Only the proxy type, HTTPS, POST and speed items change the data; every other item
            // type is left out here.
            AnalizeData data = new AnalizeData() { Name = rule.Name };
            foreach (FilterItem item in rule.Items)
            {
                Type type = item.GetType();
                if (type == typeof(AnonimousFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(SupportEliteFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(CountryFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(SortByLatencyFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(SortByNostrictFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(SupportCookieFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(SupportRefererFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(SuspectFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(ProxyTypeFilterItem))
                {
                    ProxyTypeFilterItem proxyTypeFilterItem = (ProxyTypeFilterItem)item;
                    // The three flags are independent, so one item can add up to three protocol
                    // requirements.
                    if (proxyTypeFilterItem.IsHttp)
                    {
                        data.Correct(CheckStateName.Http);
                    }
                    if (proxyTypeFilterItem.IsSocks4)
                    {
                        data.Correct(CheckStateName.Socks4);
                    }
                    if (proxyTypeFilterItem.IsSocks5)
                    {
                        data.Correct(CheckStateName.Socks5);
                    }
                    continue;
                }
                if (type == typeof(LatencyFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(LabelFilterItem))
                {
                    //выполняется пост обработка
                    continue;
                }
                if (type == typeof(SupportHttpsFilterItem))
                {
                    data.Correct(CheckStateName.Https);
                    continue;
                }
                if (type == typeof(SupportPOSTFilterItem))
                {
                    data.Correct(CheckStateName.Post);
                    continue;
                }
                if (type == typeof(ProxySpeedFilterItem))
                {
                    data.Correct(CheckStateName.Speed);
                    continue;
                }
            }
            return data;
        }

        private AnalizeWay GetBestWay(List<AnalizeData> datas)
        {
            try
            {
                //поиск ближайшего пути
                List<AnalizeWay> ways = new List<AnalizeWay>();
                foreach (AnalizeData data in datas)
                {
                    // Only routes that satisfy the data are considered. When none does, the entry
                    // stays null and that filter adds no route weight to the profit.
                    AnalizeWay nearestWay = null;
                    foreach (AnalizeWay way in _graph.Ways)
                    {
                        if (way.Satisfy(data))
                        {
                            // The strict comparison keeps the first route found when two
                            // satisfying routes have equal weight.
                            if (nearestWay == null || way.Weight < nearestWay.Weight)
                            {
                                nearestWay = way;
                            }
                        }
                    }
                    ways.Add(nearestWay);
                }
                if (datas.Count != ways.Count)
                {
                    throw new Exception(ProxyChecker2StringResources.кто_залез_блиать_в_мой_код_);
                }

                // Each route starts at zero profit and pays its own weight; a filter that this
                // route was built for refunds it.
                List<int> profits = new List<int>(new int[_graph.Ways.Count]);
                int bestIndex = 0;
                for (int i = 0; i < _graph.Ways.Count; i++)
                {
                    AnalizeWay currentWay = _graph.Ways[i];

                    //расчет убытков
                    profits[i] -= currentWay.Weight;

                    //расчет прибыли
                    for (int j = 0; j < datas.Count; j++)
                    {
                        AnalizeData data = datas[j];
                        // This compares against the route's own Data object, not by name, so only
                        // the route's own data triggers the refund.
                        if (data == currentWay.Data)
                        {
                            profits[i] += currentWay.Weight;
                            continue;
                        }

                        //обработка лишних данных
                        int excess = 0;
                        // A filter name not yet in this route's row scores zero excess and is
                        // added so later statistics can be recorded against it.
                        int index = _excess.Table[i].FindIndex(p => p.Name == data.Name);
                        if (index >= 0)
                        {
                            excess = _excess.Table[i][index].Value;
                        }
                        else
                        {
                            _excess.Table[i].Add(new StatisticCost() { Data = data, Name = data.Name });
                        }

                        //обработка неиспользуемых данных
                        int value = 0;
                        // The working value is zero for a filter with no recorded importance, and
                        // a new importance entry is added for it instead.
                        index = _values.FindIndex(p => p.Name == data.Name);
                        if (index >= 0)
                        {
                            value = _values[index].Value;
                        }
                        else
                        {
                            _importance.Add(new StatisticCost() { Data = data, Name = data.Name });
                        }

                        // Example: excess 3, remaining importance 2, and the filter's nearest
                        // route weighs 4; compare is 2, the importance drops to 0, and profit
                        // rises by 8.
                        int compare = Math.Min(excess, value);
                        if (index >= 0)
                        {
                            // The spent importance is not restored, so later proxies in the same
                            // Calculate call see less of it and can be given other routes.
                            _values[index].Value -= compare;
                        }
                        profits[i] += (ways[j] != null ? ways[j].Weight : 0) * compare;
                    }
                    // Ties keep the earlier route, and route 0 wins if no route has positive
                    // advantage over it.
                    if (profits[bestIndex] < profits[i])
                    {
                        bestIndex = i;
                    }
                }
                return _graph.Ways[bestIndex];
            }
            catch (Exception error)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_statisticmanagergetbestw, error.Message, error.StackTrace);
            }
            // Null is returned whenever any step throws, including when the graph has no routes,
            // because indexing route 0 then fails.
            return null;
        }

        public bool AddImportanceValue(Filter rule, int value)
        {
            try
            {
                StatisticCost cost;
                // Entries are found by filter name, so two different filters with the same name
                // share one demand history.
                int index = _importance.FindIndex(p => p.Name == rule.Name);
                if (index < 0)
                {
                    AnalizeData data = GetData(rule);
                    _importance.Add(new StatisticCost() { Name = rule.Name, Data = data });
                    cost = _importance.Last();
                }
                else
                {
                    cost = _importance[index];
                }
                // Each call appends a timestamped count; the value later copied into _values comes
                // from StatisticCost.Value.
                cost.Query.Add(new StatisticCost.TimeStamp() { Count = value, Time = DateTime.Now });
                return true;
            }
            catch (Exception error)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_statisticmanageraddimpor, error.Message, error.StackTrace);
                return false;
            }
        }

        public bool AddExpensesValue(AnalizeRelation relation, int value)
        {
            try
            {
                // An unknown relation name gives -1, the indexer throws, and the method returns
                // false without recording anything.
                int index = _expenses.FindIndex(p => p.Name == relation.Name);
                _expenses[index].Query.Add(new StatisticCost.TimeStamp() { Count = value, Time = DateTime.Now });
                return true;
            }
            catch (Exception error)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_statisticmanageraddexpen, error.Message, error.StackTrace);
                return false;
            }
        }

        public bool AddExcessValue(AnalizeData cur, AnalizeData dest, int value)
        {
            try
            {
                // cur is the served route's own Data; dest is the filter's, built afresh, so it is
                // found by name. If either is not found, the index is -1, the indexer throws, and
                // the method returns false.
                int wayIndex = _graph.Ways.FindIndex(p => p.Data == cur);
                int index = _excess.Table[wayIndex].FindIndex(p => p.Name == dest.Name);
                _excess.Table[wayIndex][index].Query.Add(new StatisticCost.TimeStamp() { Count = value, Time = DateTime.Now });
                return true;
            }
            catch (Exception error)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_statisticmanageraddexces, error.Message, error.StackTrace);
                return false;
            }
        }

        public List<ProxyWay> Calculate(List<Filter> rules, List<ProxyData> proxies)
        {
            List<ProxyWay> aliveProxies = new List<ProxyWay>();
            List<AnalizeData> datas = new List<AnalizeData>();
            foreach (Filter rule in rules)
            {
                AnalizeData data = GetData(rule);
                datas.Add(data);
            }
            AnalizeDataComparer imCom = new AnalizeDataComparer();
            // The sort order decides which filters are scored first, but each proxy is still
            // scored against all of them.
            datas.Sort(imCom);
            // The working importance is rebuilt from _importance on every call, so spending in one
            // Calculate call does not carry over to the next.
            _values.Clear();
            foreach (StatisticCost importance in _importance)
            {
                _values.Add(new NamedValue() { Name = importance.Name, Value = importance.Value });
            }

            // The proxy itself plays no part in the choice; only its position matters, since
            // earlier proxies consume importance first.
            foreach (ProxyData proxy in proxies)
            {
                ProxyWay pw = new ProxyWay() { Data = proxy, Way = GetBestWay(datas) };
                aliveProxies.Add(pw);
            }

            return aliveProxies;
        }

        public List<ProxyData> Correct(List<ProxyWay> aliveProxies)
        {
            foreach (ProxyWay way in aliveProxies)
            {
                // Every entry must carry a non-null Way with Data, since its name becomes the pool
                // key.
                if (!_aliveDict.ContainsKey(way.Way.Data.Name))
                {
                    _aliveDict.Add(way.Way.Data.Name, new List<ProxyData>());
                }
                _aliveDict[way.Way.Data.Name].Add(way.Data);
            }
            // Pools accumulate across calls; the returned list is just the proxies in the same
            // order as the input.
            return aliveProxies.ConvertAll(p => p.Data);
        }

        public List<ProxyData> Spread(Filter rule, int count, bool isDelete)
        {
            // Demand is recorded before serving, so it counts the requested number even when fewer
            // proxies are available.
            AddImportanceValue(rule, count);
            List<ProxyData> resultList = new List<ProxyData>();
            AnalizeData data = GetData(rule);
            // The filter's own name is tried first, then the Data of each route that satisfies it,
            // in graph order.
            List<AnalizeData> canServe = new List<AnalizeData>() { data };
            foreach (AnalizeWay way in _graph.Ways)
            {
                if (way.Satisfy(data))
                {
                    canServe.Add(way.Data);
                }
            }
            int remainingCount = count;
            foreach (AnalizeData analizeData in canServe)
            {
                if (_aliveDict.ContainsKey(analizeData.Name))
                {
                    // Example: count 5 with pools of 3 and 4 takes all 3 from the first and 2 from
                    // the second, then stops.
                    int realCount = Math.Min(remainingCount, _aliveDict[analizeData.Name].Count);
                    for (int i = 0; i < realCount; i++)
                    {
                        resultList.Add(_aliveDict[analizeData.Name][i]);
                    }
                    if (isDelete)
                    {
                        for (int i = 0; i < realCount; i++)
                        {
                            // Removing from the front matches the items just copied, which were
                            // the first realCount of the pool.
                            _aliveDict[analizeData.Name].RemoveAt(0);
                        }
                    }
                    // The served count is logged as excess for this route against the requesting
                    // filter, which GetBestWay reads on later runs.
                    AddExcessValue(analizeData, data, realCount);
                    remainingCount -= realCount;
                    // With count 0 the loop stops at the first existing pool, after recording a
                    // zero served count.
                    if (remainingCount == 0)
                    {
                        break;
                    }
                }
            }
            return resultList;
        }
    }
}
