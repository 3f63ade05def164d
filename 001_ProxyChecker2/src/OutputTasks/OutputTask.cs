/*
 * Holds the settings shared by every proxy output task and rebuilds a task from a saved XML Task
 * element. The element's Type attribute picks the subclass, and that subclass then reads its own
 * attributes in ReadTask.
 */
namespace ProxyChecker2.OutputTasks
{
    using System;
    using System.Xml;
    using Design.Controls.OutputTaskControls;
    using Proxies;

    public abstract class OutputTask
    {
        public string Name { get; set; }
        public string RuleName { get; set; }
        public bool IsRemoveAfterGet { get; set; }
        public bool IsRandom { get; set; }
        public int CountOfProxies { get; set; }
        public string ProxyFormat { get; set; }
        public DateTime LastWorkedTime { get; set; }
        public bool IsLastExecuteSuccess { get; set; }
        public abstract IOutputTaskSettingsControl GetSettingsControl();
        public abstract void Execute();
        public abstract void WriteTask(XmlDocument doc);
        public abstract void ReadTask(XmlNode node);

        public static OutputTask CreateTask(XmlNode node)
        {
            OutputTask task = null;
            // The Type values are distinct, so at most one branch matches. An unknown value leaves
            // task null, skips ReadTask and returns null; a missing Type attribute throws.
            if (node.Attributes["Type"].Value == "OutputTaskHDD")
            {
                task = new OutputTaskHDD();
            }
            if(node.Attributes["Type"].Value== "OutputTaskLocalhost")
            {
                task = new OutputTaskLocalhost();
            }
            if (node.Attributes["Type"].Value == "OutputTaskFtp")
            {
                task = new OutputTaskFtp();
            }
            task?.ReadTask(node);

            return task;
        }
    }
}
