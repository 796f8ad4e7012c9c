/*
 * Class attribute carrying a name and a scope; it may appear at most once per class and is set
 * only through its constructor.
 */
using System;

namespace BrateVik.Mobile.Core.Handlers
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class HandlerAttribute : Attribute
    {
        public string Name { get; private set; }

        public string Scope { get; private set; }

        public HandlerAttribute(string name, string scope)
        {
            this.Name = name;
            this.Scope = scope;
        }
    }
}
