/*
 * Attribute that can be placed on any code element, several times each, and stores an optional
 * message readable through Message.
 */
using System;

namespace DallaTec
{
    [AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public class TODOAttribute : Attribute
    {
        private string _message;

        public TODOAttribute() { }
        public TODOAttribute(string message) { _message = message; }
        public string Message { get { return _message; } }
    }
}
