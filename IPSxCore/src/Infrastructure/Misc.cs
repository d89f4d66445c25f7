using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace IPSxCore.Exceptions
{
    /// <summary>
    /// An error meant for the user: its message is shown as is (no stack), with an optional
    /// caption and diagnostic line.
    /// </summary>
    public class UserException : Exception
    {
        public UserException() { }
        public UserException(string message) : base(message) { }
        public UserException(string message, Exception inner) : base(message, inner) { }
        public UserException(string message, params object[] args)
            : base(args == null || args.Length == 0 || !message.Contains("{0}") ? message : string.Format(message, args))
        {
            if (args != null && args.Length == 1 && args[0] is string caption && !message.Contains("{0}"))
                Caption = caption;
        }

        public string Caption { get; set; }
        public string Diagnostic { get; set; }
    }

}

namespace IPSxCore
{
    /// <summary>A native plug-in DLL failed (load, entry point or call).</summary>
    public class DllException : Exception
    {
        public DllException(string message) : base(message) { }
        public DllException(string message, Exception inner) : base(message, inner) { }
    }

    public delegate void ExceptionEventHandler(AppEvent appEvent);

    /// <summary>A host that reports exceptions to the user: listeners get each one through ExceptionEvent.</summary>
    public interface IException
    {
        event ExceptionEventHandler ExceptionEvent;

        void SendExceptionEvent(AppEvent appEvent);
    }

    public enum ProgressPhase
    {
        Entire,
        Prepare,
        Image,
        OCR,
    }

    /// <summary>
    /// Progress of the current run: the phase and page being worked on, and the abort request
    /// long loops poll through IsAborting.
    /// </summary>
    public static class Progress
    {
        private static volatile bool _aborting;

        public static ProgressPhase Phase { get; private set; }
        public static string PageName { get; private set; }
        public static int PageIndex { get; private set; }

        public static bool IsAborting() => _aborting;

        public static void Abort(ProgressPhase phase)
        {
            _aborting = true;
            Phase = phase;
        }

        public static void Reset(ProgressPhase phase = ProgressPhase.Entire)
        {
            _aborting = false;
            Phase = phase;
            PageName = null;
            PageIndex = 0;
        }

        public static void Notify(ProgressPhase phase)
        {
            Phase = phase;
        }

        public static void SetPageIndex(string name, int index)
        {
            PageName = name;
            PageIndex = index;
        }
    }

    /// <summary>Display options of measures.</summary>
    public static class Options
    {
        /// <summary>Format of a rectangle "x,y-wxh" in unit (arguments x, y, width, height).</summary>
        public static string GetFormat(Unit unit)
        {
            switch (unit)
            {
                case Unit.Inch: return "{0:0.00},{1:0.00}-{2:0.00}x{3:0.00} in";
                case Unit.Centimeter: return "{0:0.00},{1:0.00}-{2:0.00}x{3:0.00} cm";
                case Unit.Percent:
                case Unit.HorizontalPercent:
                case Unit.VerticalPercent: return "{0:0.#},{1:0.#}-{2:0.#}x{3:0.#} %";
                default: return "{0:0},{1:0}-{2:0}x{3:0} px";
            }
        }
    }

    /// <summary>Measuring unit of rulers and zone coordinates.</summary>
    public enum Unit
    {
        Auto,
        Pixel,
        px = Pixel,
        Inch,
        Centimeter,
        Percent,
        HorizontalPercent,
        VerticalPercent,
    }

    /// <summary>Where on the page something is searched.</summary>
    public enum Location
    {
        Any,
        None,
        Left,
        Right,
        Top,
        Bottom,
    }

    public enum MergeChangeType
    {
        Next,
        Previous,
        Prev = Previous,
    }

    /// <summary>How much of a loaded item is freed: 1 the image cache, 2 the data as well.</summary>
    public enum UnloadLevel
    {
        Level1 = 1,
        Level2 = 2,
    }

    [Flags]
    public enum TruncateOptions
    {
        Default = 0,
        FinishWord = 1,
        AllowLastWordToGoOverMaxLength = 2,
        IncludeEllipsis = 4,
        IncludeHtmlEllipsis = 8,
        FirstLine = 16,
    }

    public delegate void UndoEventHandler(Change change);

    public delegate void ChangedEventHandler(object sender, EventArgs e);

    public delegate void SetIsCreatingFct(bool value);

    /// <summary>The Win32 COPYDATASTRUCT sent with WM_COPYDATA (string payload).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpData;
    }

    /// <summary>The Win32 RECT.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public static class MarshalEx
    {
        /// <summary>
        /// Reads a native array of ANSI strings ended by a null pointer (char**), freeing the
        /// native memory (CoTaskMem) when free is set.
        /// </summary>
        public static string[] GetAnsiStrings(IntPtr pointer, bool free)
        {
            var result = new List<string>();
            if (pointer == IntPtr.Zero) return result.ToArray();
            for (int i = 0; ; i++)
            {
                IntPtr item = Marshal.ReadIntPtr(pointer, i * IntPtr.Size);
                if (item == IntPtr.Zero) break;
                result.Add(Marshal.PtrToStringAnsi(item));
                if (free) Marshal.FreeCoTaskMem(item);
            }
            if (free) Marshal.FreeCoTaskMem(pointer);
            return result.ToArray();
        }
    }

    /// <summary>A culture as chosen for a project: its code and the CultureInfo behind it.</summary>
    public class Culture
    {
        public Culture(string code) : this(code, CultureInfo.GetCultureInfo(code)) { }

        public Culture(string code, CultureInfo info)
        {
            Code = code;
            Info = info;
        }

        public string Code { get; }
        public CultureInfo Info { get; }
        public string Name => Info?.DisplayName ?? Code;
        public DateTimeFormatInfo DateTimeFormat => Info?.DateTimeFormat;

        /// <summary>The culture of the user's regional settings.</summary>
        public static CultureInfo GetUserDefaultCulture() => CultureInfo.CurrentCulture;

        public override string ToString() => Name;
    }
}

namespace IPSxCore
{
    public static class LocalizationExtensions
    {
        /// <summary>The text of the resource key in the user's language.</summary>
        public static string GetString(this string key) => WPFLocalizeExtension.Engine.LocalizeDictionary.GetString(key);
    }
}
