using System;
using IPSxCore;
using IPSxCore.Exceptions;
using DraneTia.Output;

namespace DraneTia
{
    /// <summary>
    /// Export through an IPS9 BOF output-format library: the batch is opened, each document is
    /// started, its pages are transferred one by one, then the document and the batch are ended.
    /// </summary>
    internal class ConnectorBOF : Plugin
    {
        public override PluginFactory Factory => ConnectorBOFFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            var context = new Context(settings);
            context.Begin();
            return context;
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Run();
        }

        public override void End(IPluginContext context)
        {
            ((Context)context).End();
        }

        public override void Abort(IPluginContext context)
        {
            ((Context)context).Abort();
        }

        private class Context : IPluginContext
        {
            /// <summary>
            /// The structure version every message carries (SIG_STRUCTVERSION8).
            /// </summary>
            private const int StructVersion = 8;

            private Folder _document;
            private int _documentNumber;
            private int _pageNumber;

            public Context(Settings settings) : base(settings)
            {
            }

            private ConnectorBOFSettings BofSettings => (ConnectorBOFSettings)Settings;

            private void Process(OUTPUTMESSAGE message, object structure)
            {
                if (!BofSettings.Process(message, structure))
                    throw new UserException(BofSettings.Description);
            }

            public void Begin()
            {
                var settings = BofSettings;
                settings.AppOpen();
                Process(OUTPUTMESSAGE.OM_STARTBTC, new OMSTARTBTC
                {
                    StructVersion = StructVersion,
                    StructureMode = (int)OUTPUTMODE.OM_OUTPUT,
                    ProgIni = settings.GetBytes(settings.ProgIni),
                    AppIni = settings.GetBytes(settings.AppIni),
                    AppName = settings.GetBytes(settings.AppName),
                    UserName = settings.GetBytes(settings.Username),
                    StationName = settings.GetBytes(Environment.MachineName),
                    StationID = SystemVariables.StationId
                });
            }

            public void Run()
            {
                var settings = BofSettings;
                var document = Stream.Global.Document;
                if (document != _document)
                {
                    EndDocument();
                    _document = document;
                    _documentNumber++;
                    _pageNumber = 0;
                    Process(OUTPUTMESSAGE.OM_STARTDOC, new OMSTARTDOC
                    {
                        StructVersion = StructVersion,
                        DocNumber = _documentNumber,
                        DocName = settings.GetBytes(document?.Name ?? string.Empty)
                    });
                }

                var image = Stream.Global.Image;
                if (image == null)
                    return;

                _pageNumber++;
                // Image modes: 0 black/white, 1 gray, 2 colour; the second image slot is unused.
                Process(OUTPUTMESSAGE.OM_XFERPAGE, new OMXFERPAGE
                {
                    StructVersion = StructVersion,
                    DocNumber = _documentNumber,
                    PageNumber = _pageNumber,
                    ImgNumber = new[] { 0, -1 },
                    ImgInfo = new IntPtr[2],
                    ImgName = new[] { settings.GetBytes(image.PathOnDisk), IntPtr.Zero },
                    ImgMode = new[] { image.BitsPerPixel == 1 ? 0 : image.BitsPerPixel == 8 ? 1 : 2, -1 }
                });
            }

            private void EndDocument()
            {
                if (_document == null)
                    return;
                Process(OUTPUTMESSAGE.OM_ENDDOC, new OMENDDOC { StructVersion = StructVersion, PagCount = _pageNumber, ImgCount = _pageNumber });
                _document = null;
            }

            public void End()
            {
                try
                {
                    EndDocument();
                    Process(OUTPUTMESSAGE.OM_ENDBTC, new OMENDBTC { StructVersion = StructVersion, DocCount = _documentNumber });
                }
                finally
                {
                    BofSettings.Collect();
                    BofSettings.AppClose();
                }
            }

            public void Abort()
            {
                BofSettings.Process(OUTPUTMESSAGE.OM_ABORT, new OMENDBTC { StructVersion = StructVersion });
                BofSettings.Collect();
                BofSettings.AppClose();
            }
        }
    }
}
