/*
 * Event arguments that carry only a message string for a project error.
 */
namespace IPSxCore
{
    using System;

    public class MangedProjectErrorArgs : EventArgs
    {
        public string Message;

        public MangedProjectErrorArgs(string message)
        {
            Message = message;
        }
    }
}
