/*
 * Marks a method as callable by the given name; Handler.GetHandlerMethods keys its
 * case-insensitive lookup on MethodName.
 */
using System;

namespace BrateVik.Mobile.Core.Handlers
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class HandlerMethodAttribute : Attribute
    {
        public HandlerMethodAttribute(string methodName)
        {
            this.MethodName = methodName;
        }

        public string MethodName { get; private set; }
    }
}
