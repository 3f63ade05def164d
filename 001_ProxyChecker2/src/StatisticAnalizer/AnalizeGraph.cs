/*
 * Builds a fixed directed graph of proxy check states and lists routes through it, each route
 * being a chain of relations that starts at the root node. Default creates the eight nodes and
 * their relations. ComputeWays then calls FindWay again and again from each root. FindWay walks
 * forward greedily, taking the first relation still allowed, and records it in an AnalizeWay; each
 * finished way goes into _ways. FindWay and ContainsInWays share the Use flags on nodes and
 * relations and the _ways list, so whether a relation may be taken depends on every way found so
 * far. The constructor also writes the found ways to a text file.
 */
using CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ProxyChecker2.StatisticAnalizer
{
    /// <summary>
    /// Граф, представляющий состояния прокси
    /// </summary>
    public class AnalizeGraph
    {
        /// <summary>
        /// Filled once by Default. The getter returns this same list, so a caller that changes it
        /// changes the graph itself.
        /// </summary>
        private List<AnalizeNode> _nodes = new List<AnalizeNode>();
        public List<AnalizeNode> Nodes
        {
            get
            {
                return _nodes;
            }
        }

        /// <summary>
        /// Each entry is a sequence of relations from the root. ContainsInWays checks candidates
        /// against this list, so it holds only ways that FindWay has finished.
        /// </summary>
        private List<AnalizeWay> _ways = new List<AnalizeWay>();
        /// <summary>
        /// Коллекция возможных путей
        /// </summary>
        public List<AnalizeWay> Ways
        {
            get
            {
                return _ways;
            }
        }

        public AnalizeGraph()
        {
            // The order matters: ComputeWays iterates _nodes, so running it before Default would
            // find no root and leave Ways empty.
            Default();// Создаем геометрию путей

            ComputeWays();// Создаем возможные пути

            // Для отладки
            using (StreamWriter sw = new StreamWriter(File.Open(string.Format("111111.txt"), FileMode.Create)))
            {
                // Writes one line per way, listing each relation name followed by "--". The file
                // is created or truncated in the current working directory every time a graph is
                // constructed.
                foreach (AnalizeWay w in this.Ways)
                {
                    foreach (AnalizeRelation r in w.States)
                    {
                        sw.Write(r.Name + "--");
                    }
                    sw.WriteLine();
                }
            }
        }

        /// <summary>
        /// Метод для создания возможных путей на графе
        /// </summary>
        private void ComputeWays()
        {
            // Only nodes flagged Root start ways, and in Default that is just LIVE.
            foreach (AnalizeNode n in _nodes)
            {
                if (n.Root)
                {
                    // Each pass builds one way from scratch. The loop ends only when FindWay finds
                    // no eligible relation leaving the root and sets the root's Use flag; the way
                    // from that last pass is still added.
                    while (!n.Use)
                    {
                        AnalizeWay way = new AnalizeWay();
                        FindWay(way, n);
                        _ways.Add(way);
                    }
                }
            }
        }

        /// <summary>
        /// Задает возможные сосояния по умолчанию
        /// </summary>
        private void Default()
        {
            // LIVE is the only root. It has no StateName, so it keeps the default value of the
            // CheckStateName enum.
            AnalizeNode node1 = new AnalizeNode()
                {
                    Name = "LIVE",
                    Root = true,
                    Use = false
                };
            AnalizeNode node2 = new AnalizeNode()
                {
                    Name = "HTTP",
                    StateName = CheckStateName.Http,
                    Root = false,
                    Use = false
                };
            AnalizeNode node3 = new AnalizeNode()
            {
                Name = "SOCKS4",
                StateName = CheckStateName.Socks4,
                Root = false,
                Use = false
            };
            AnalizeNode node4 = new AnalizeNode()
            {
                Name = "SOCKS5",
                StateName = CheckStateName.Socks5,
                Root = false,
                Use = false
            };
            AnalizeNode node5 = new AnalizeNode()
            {
                Name = "POST",
                StateName = CheckStateName.Post,
                Root = false,
                Use = false
            };
            AnalizeNode node6 = new AnalizeNode()
            {
                Name = "HTTPS",
                StateName = CheckStateName.Https,
                Root = false,
                Use = false
            };
            AnalizeNode node7 = new AnalizeNode()
            {
                Name = "SPEED",
                StateName = CheckStateName.Speed,
                Root = false,
                Use = false
            };
            AnalizeNode node8 = new AnalizeNode()
            {
                Name = "BAN",
                StateName = CheckStateName.Ban,
                Root = false,
                Use = false
            };

            // Relations are tried in the order they are added here, so this order decides which
            // way FindWay builds first. LIVE leads to the three protocol nodes. Each protocol node
            // leads to POST, HTTPS, SPEED and BAN, and each of those four links to the other
            // three.
            node1.Relations.Add(new AnalizeRelation()
            {
                Source = node1,
                Dest = node2,
                Use = false,
                Weight = 1
            });
            node1.Relations.Add(new AnalizeRelation()
            {
                Source = node1,
                Dest = node3,
                Use = false,
                Weight = 1
            });
            node1.Relations.Add(new AnalizeRelation()
            {
                Source = node1,
                Dest = node4,
                Use = false,
                Weight = 1
            });
            node2.Relations.Add(new AnalizeRelation()
            {
                Source = node2,
                Dest = node5,
                Use = false,
                Weight = 1
            });
            node2.Relations.Add(new AnalizeRelation()
            {
                Source = node2,
                Dest = node6,
                Use = false,
                Weight = 1
            });
            node2.Relations.Add(new AnalizeRelation()
            {
                Source = node2,
                Dest = node7,
                Use = false,
                Weight = 1
            });
            node2.Relations.Add(new AnalizeRelation()
            {
                Source = node2,
                Dest = node8,
                Use = false,
                Weight = 1
            });
            node3.Relations.Add(new AnalizeRelation()
            {
                Source = node3,
                Dest = node5,
                Use = false,
                Weight = 1
            });
            node3.Relations.Add(new AnalizeRelation()
            {
                Source = node3,
                Dest = node6,
                Use = false,
                Weight = 0
            });
            node3.Relations.Add(new AnalizeRelation()
            {
                Source = node3,
                Dest = node7,
                Use = false,
                Weight = 1
            });
            node3.Relations.Add(new AnalizeRelation()
            {
                Source = node3,
                Dest = node8,
                Use = false,
                Weight = 1
            });
            node4.Relations.Add(new AnalizeRelation()
            {
                Source = node4,
                Dest = node5,
                Use = false,
                Weight = 1
            });
            node4.Relations.Add(new AnalizeRelation()
            {
                Source = node4,
                Dest = node6,
                Use = false,
                Weight = 0
            });
            node4.Relations.Add(new AnalizeRelation()
            {
                Source = node4,
                Dest = node7,
                Use = false,
                Weight = 1
            });
            node4.Relations.Add(new AnalizeRelation()
            {
                Source = node4,
                Dest = node8,
                Use = false,
                Weight = 1
            });
            node5.Relations.Add(new AnalizeRelation()
            {
                Source = node5,
                Dest = node6,
                Use = false,
                Weight = 1
            });
            node5.Relations.Add(new AnalizeRelation()
            {
                Source = node5,
                Dest = node7,
                Use = false,
                Weight = 1
            });
            node5.Relations.Add(new AnalizeRelation()
            {
                Source = node5,
                Dest = node8,
                Use = false,
                Weight = 1
            });
            node6.Relations.Add(new AnalizeRelation()
            {
                Source = node6,
                Dest = node5,
                Use = false,
                Weight = 1
            });
            node6.Relations.Add(new AnalizeRelation()
            {
                Source = node6,
                Dest = node7,
                Use = false,
                Weight = 1
            });
            node6.Relations.Add(new AnalizeRelation()
            {
                Source = node6,
                Dest = node8,
                Use = false,
                Weight = 1
            });
            node7.Relations.Add(new AnalizeRelation()
            {
                Source = node7,
                Dest = node6,
                Use = false,
                Weight = 1
            });
            node7.Relations.Add(new AnalizeRelation()
            {
                Source = node7,
                Dest = node5,
                Use = false,
                Weight = 1
            });
            node7.Relations.Add(new AnalizeRelation()
            {
                Source = node7,
                Dest = node8,
                Use = false,
                Weight = 1
            });
            node8.Relations.Add(new AnalizeRelation()
            {
                Source = node8,
                Dest = node6,
                Use = false,
                Weight = 1
            });
            node8.Relations.Add(new AnalizeRelation()
            {
                Source = node8,
                Dest = node5,
                Use = false,
                Weight = 1
            });
            node8.Relations.Add(new AnalizeRelation()
            {
                Source = node8,
                Dest = node7,
                Use = false,
                Weight = 1
            });

            // The nodes are listed root first, and ComputeWays follows this order when it looks
            // for roots.
            _nodes.Add(node1);
            _nodes.Add(node2);
            _nodes.Add(node3);
            _nodes.Add(node4);
            _nodes.Add(node5);
            _nodes.Add(node6);
            _nodes.Add(node7);
            _nodes.Add(node8);
        }

        /// <summary>
        /// Добавлялся ли данный путь для формирования возможного пути.
        /// </summary>
        /// <param name="way">Возможный путь</param>
        /// <param name="relation">Сформированная связь</param>
        /// <returns></returns>
        private bool ContainsInWays(AnalizeWay way, AnalizeRelation relation)
        {
            // Builds a separate copy so that testing a candidate never changes the way under
            // construction. The copy replays the current relations through Correct and then
            // appends the candidate. List.Contains then compares it with each finished way using
            // AnalizeWay's Equals.
            AnalizeWay wayCopy = new AnalizeWay();
            foreach (AnalizeRelation r in way.States)
            {
                wayCopy.Correct(r);
            }
            wayCopy.Correct(relation);
            return _ways.Contains(wayCopy);
        }

        /// <summary>
        /// Отыскивает все возможные пути
        /// </summary>
        /// <param name="way">Возможный путь</param>
        /// <param name="source">Истчник пути</param>
        private void FindWay(AnalizeWay way, AnalizeNode source)
        {
            // Picks the first relation from source that meets three conditions: it is not marked
            // used, extending the current way with it would not repeat a finished way, and its
            // destination state is not on the way yet. On the first call _ways is empty, so only
            // the Use flags and the way's states decide; LIVE→HTTP is taken first, then HTTP→POST,
            // because each is first in its list.
            AnalizeRelation notUseRelation = null;
            foreach (AnalizeRelation r in source.Relations)
            {
                if (r.Use == false && !ContainsInWays(way, r)  && !way.Data.States.Contains(r.Dest.StateName))
                {
                    notUseRelation = r;
                    break;
                }
            }

            // Dead end: the source is marked used and the recursion stops, so the current way ends
            // at this node. When source is the root, this also ends the loop in ComputeWays.
            if (notUseRelation == null)
            {
                source.Use = true;
                return;
            }

            way.Correct(notUseRelation);

            // Looks one step ahead. The chosen relation stays open while its destination still has
            // at least one unused onward relation that is not both a return to a state already on
            // the way and a repeat of a finished way.
            bool noWay = true;
            foreach (AnalizeRelation relation in notUseRelation.Dest.Relations)
            {
                if (!relation.Use)
                {
                    if (way.Data.States.Contains(relation.Dest.StateName) && ContainsInWays(way, relation))
                        continue;
                    noWay = false;
                    break;
                }
            }
            // The relation is marked used only when nothing lies beyond it. Until then, later ways
            // can still pass through it toward other branches; once it is exhausted, no later call
            // picks it again.
            notUseRelation.Use = noWay;
            // Each call adds one relation, so the recursion depth equals the length of the way.
            FindWay(way, notUseRelation.Dest);
        }
    }
}
