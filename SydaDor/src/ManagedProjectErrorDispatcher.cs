/*
 * Raises ManageProjectErrorChanged only when the message differs from the previous one, so
 * repeating the same message fires nothing.
 */
namespace SydaDor
{
    using System;
    using IPSxCore;

    public class ManagedProjectErrorDispatcher : IManagedProjectErrorDispatcher
    {
        private string _previousMessage;
        public event System.EventHandler<MangedProjectErrorArgs> ManageProjectErrorChanged;

        public void SetMessage(string message)
        {
            if (_previousMessage == message)
                return;

            ManageProjectErrorChanged?.Invoke(this, new MangedProjectErrorArgs(message));
            // Stored after raising, so if a handler throws, the old message stays and the next
            // identical call raises again.
            _previousMessage = message;
        }
    }
}
