/*
 * Runs a blocking connect on a worker thread while an invisible modal form keeps the UI message
 * loop running. Connect shows the dialog, OnLoad starts the worker, and the worker stores the
 * result and posts OnClose back to the UI thread, which ends ShowDialog.
 */
using Wrapper = DrareNo.Base.Wrapper;
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

namespace DrareNo
{
    internal sealed class DlgWrapper : System.Windows.Forms.Form
    {
        #region [Fields]
        private readonly Wrapper _wrapper;
        /// <summary>
        /// Written on the worker thread and read by Connect once ShowDialog returns.
        /// </summary>
        private bool _connectResult;
        private IContainer components;

        public delegate void InvokeDelegate();
        #endregion

        #region [Constructor]
        public DlgWrapper(Wrapper wrapper)
        {
            _wrapper = wrapper;

            InitializeComponent();

            this.Cursor = Cursors.WaitCursor;
        }
        #endregion

        #region [OnLoad - this is a handler for Load event]
        protected override void OnLoad(EventArgs e)
        {
            try {
                var initializationThread = new Thread(_Connect);
                // The apartment state has to be set before Start, because it cannot be changed
                // once the thread runs.
                initializationThread.SetApartmentState(ApartmentState.STA);
                initializationThread.Start();
            }
            catch (Exception exc) {
                Logger.TraceException(exc);
            }
        }
        #endregion

        #region [Connect]
        internal bool Connect()
        {
            // Blocks until OnClose closes the form, so the worker has already set _connectResult.
            ShowDialog();
            return _connectResult;
        }
        #endregion

        #region [_Connect]
        private void _Connect()
        {
            _connectResult = _wrapper.Connect();

            // Close must run on the thread that owns the form, so it is queued there instead of
            // called directly.
            this.BeginInvoke(new InvokeDelegate(OnClose));
        }
        #endregion

        #region [OnClose]
        /// <summary>
        /// This method is in charge of closing this window when the execution finishes.
        /// </summary>
        public void OnClose()
        {
            Close();
        }
        #endregion

        #region [Dispose]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region [InitializeComponent]
        /// <summary>
        /// Zero opacity and no taskbar entry keep the form unseen; it exists only for its modal
        /// loop and wait cursor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // DlgWrapper
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(282, 255);
            ControlBox = false;
            Cursor = System.Windows.Forms.Cursors.WaitCursor;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DlgWrapper";
            Opacity = 0;
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "DlgWrapper";
            TopMost = true;
            ResumeLayout(false);
        }
        #endregion
    }
}
