// Stand-in for the extraction engine's Verify client proxies (Zendelor.AddIn.Verify) as add-in X4DVerifyAddIn uses
// them: field controls, navigation, keys, the selection rectangle and the verify component.
using System;
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn.Verify
{
    public enum EReturnValue
    {
        RET_CONTINUE = 0,
        RET_STAY
    }

    public enum ENavigationMode
    {
        Next,
        Previous
    }

    [Flags]
    public enum EKeyShift
    {
        None = 0,
        Shift = 1,
        Ctrl = 2,
        Alt = 4
    }

    /// <summary>The edit control of one field in the Verify window.</summary>
    public class Control
    {
        public Control(Field field)
        {
            Field = field;
        }

        public Field Field { get; private set; }
    }

    /// <summary>A rectangle the user drew on the document image.</summary>
    public class Rect
    {
        public int x1;
        public int x2;
        public int y1;
        public int y2;
    }

    /// <summary>The set-up of the database search dialog for a field.</summary>
    public class DBDialogConfig
    {
    }

    /// <summary>The Verify client: the region whose field the user is on.</summary>
    public class VerifyComponent
    {
        public Region CurrentRegion { get; set; }
    }
}
