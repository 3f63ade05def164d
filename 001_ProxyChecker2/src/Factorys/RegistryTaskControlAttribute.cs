using System;

namespace ProxyChecker2.Factorys
{
    /// <summary>
    /// Marks a settings control as the editor of one output task type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RegistryTaskControlAttribute : Attribute
    {
        public RegistryTaskControlAttribute(Type taskType)
        {
            TaskType = taskType;
        }

        public Type TaskType { get; }
    }
}
