/*
 * Event data carrying an owner name, a callback that takes an optional object, and a parameter
 * value.
 */
using ProxyChecker2.Design.Controls;
using System;

namespace ProxyChecker2.Events
{
    public class ResourceGridControlEventArgs : EventArgs
    {
        public string Owner { get; set; }

        public MethodUpdateByObject UpdateByObject { get; set; }

        public object Param { get; set; }

        public delegate void MethodUpdateByObject(object param = null);
    }
}
