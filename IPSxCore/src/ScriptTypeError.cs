/*
 * Holds the line, column and message of one script error; the setters are private, so the values
 * are fixed at construction.
 */
namespace IPSxCore
{
    public class ScriptTypeError
    {
        public int Line {
            get;
            private set;
        }
        public int Column {
            get;
            private set;
        }
        public string Message {
            get;
            private set;
        }

        public ScriptTypeError(int line, int column, string message)
        {
            Line = line;
            Column = column;
            Message = message;
        }
    }
}
