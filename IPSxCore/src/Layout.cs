/*
 * Holds the OCR result of one scanned page as an IDRS CPage and moves it to and from a ".ocr" file
 * through CSerialization. The layout owns the page: replacing it, Invalidate, Free and the
 * finalizer each dispose it. IdrsPage loads the page from disk on first read if none is held.
 * Assigning it marks the node's external data dirty and records the modification time.
 */
using IDRSNET;
using System;
using System.Diagnostics;
using System.IO;
using WPFLocalizeExtension.Engine;

namespace IPSxCore
{
    /// <summary>
    /// Ocr layout of a scanned page to be thrown in the shared folder
    /// </summary>
    public class Layout : ExternalFile
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CPage idrsPage;

        internal Layout() : base(ItemType.Layout)
        {
            link = (PhysicalPath)".ocr";
        }

        public Layout(CPage idrsPage) : this(idrsPage, true)
        {
            link = (PhysicalPath)".ocr";
        }

        public Layout(CPage idrsPage, bool hasFormatting) : base(string.Empty, ItemType.Image)
        {
            // The base is built with the Image type, and Type is switched to Layout before the
            // page is attached.
            Type = ItemType.Layout;
            Set(idrsPage, hasFormatting);
            link = (PhysicalPath)".ocr";
        }

        ~Layout()
        {
            if (idrsPage != null)
                idrsPage.Dispose();
        }

        public override void Free()
        {
            if (idrsPage != null)
            {
                idrsPage.Dispose();
                idrsPage = null;
            }
        }

        /// <summary>
        /// 销毁CPage的OCR或者层布局。
        /// Deletes the idrs Page.
        /// </summary>
        public void Invalidate()
        {
            if (idrsPage != null)
            {
                idrsPage.Dispose();
                idrsPage = null;
                // Dropping the page also clears the node's formatting flag and the dirty state.
                Node.SetBoolean(Node.FormattingFlag, false);
                IsDirty = false;
            }
        }

        /// <summary>
        /// Gets or sets the CPage to be thrown into Project Folder.
        /// </summary>
        public CPage IdrsPage
        {
            get
            {
                if (idrsPage == null)
                {
                    // The page can still be null afterwards when there is no path or file, or when
                    // loading fails.
                    LoadExternal();
                }
                return idrsPage;
            }
            set
            {
                // Only a different page causes the old one to be disposed. Assigning the page
                // already held keeps it alive, but still marks the node dirty and stamps the time.
                if (value != idrsPage)
                {
                    Invalidate();
                    idrsPage = value;
                }
                Node.IsDirtyExternal = true;
                _lastModification = DateTime.UtcNow;
            }
        }

        public void Set(CPage idrsPage, bool hasFormatting)
        {
            IdrsPage = idrsPage;
            // The flag is set after the assignment because a page change goes through Invalidate,
            // which clears it.
            Node.SetBoolean(Node.FormattingFlag, hasFormatting);
        }

        public override bool LoadExternal()
        {
            // The held page is dropped first, so a missing path or file leaves the layout empty
            // and the method returns false.
            Invalidate();
            if (!HasPath)
                return false;
            var path = Link;
            if (File.Exists(path))
            {
                var temporyPage = default(CPage);
                try
                {
                    temporyPage = new CPage(Idrs.Instance);
                    using (var serializer = new CSerialization(Idrs.Instance, SerializationFormat.ExportIdrPage))
                    {
                        temporyPage = serializer.LoadPage(path);
                    }
                    idrsPage = temporyPage;
                    // Clearing the local hands the page over to the field, so the finally block
                    // disposes only a page that was not kept.
                    temporyPage = null;
                    IsDirty = false;
                }
                catch (Exception e)
                {
                    Log.TraceException(e, LocalizeDictionary.GetString("ProgressLoading") + path);
                }
                finally
                {
                    if (temporyPage != null)
                        temporyPage.Dispose();
                }
            }
            return idrsPage != null;
        }

        protected override bool SaveExternal(string filepath, int format, uint param, uint param2,
            bool fast = true, long resolutionX = 0L, long resolutionY = 0L)
        {
            if (idrsPage == null)
                return false;
            try
            {
                // The format and parameter arguments are not consulted; the page is always written
                // in the IDRS page export format.
                using (var serializer = new CSerialization(Idrs.Instance, SerializationFormat.ExportIdrPage))
                {
                    serializer.SavePage(idrsPage, filepath);
                }
            }
            catch (Exception e)
            {
                Log.TraceException(e);
                return false;
            }
            // Returns true only when the page was saved; a missing page or a failed save returns false.
            return true;
        }
    }
}
