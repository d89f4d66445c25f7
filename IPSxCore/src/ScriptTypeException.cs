/*
 * Exception that Evaluate throws when a script reports an error message.
 */
using System;

namespace IPSxCore
{
    public class ScriptTypeException : SystemException
    {
        public ScriptTypeException(string message)
            : base(message)
        {
        }
    }
}
