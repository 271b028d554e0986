/*
 * Marker for classes, inherited by subclasses and applied at most once, carrying an Available flag
 * that defaults to true.
 */
using System;

namespace Modules.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
    public class AvailableInLiteAttribute : Attribute
    {
        private bool _available = true;

        public bool Available 
        {
            get { return _available; }
            set { _available = value; }
        }
    }
}
