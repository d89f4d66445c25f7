/*
 * Provides three WPF editors for OutputIndexingXmlSettings: an Excel editor and a CSV editor that
 * offer a choice between one file per batch and one file per document, and a plain editor bound
 * straight to the settings. The Excel and CSV editors bind to themselves and follow the
 * EditableControl cycle. BeginEdit copies the stored choice into the two checkboxes, and EndEdit
 * writes the per-batch checkbox back; the CSV editor also saves the chosen delimiter. Each editor
 * seeds its own flag from the settings before InitializeComponent, so the bindings see that flag
 * when the control loads.
 */
using System.Collections.Generic;
using IPSxCore;
using IDRSNET;
using System.Windows.Controls;
using IPSxCore.Extensions;
using IdrsProcessing;
using RenvaVel;
using System.Collections.ObjectModel;
using System.Windows;

namespace DraneTia
{
  public partial class OutputIndexingExcelControl : EditableControl
  {
    private OutputIndexingXmlSettings settings;
    private bool oneFilePerBatch;

    public OutputIndexingExcelControl(OutputIndexingXmlSettings settings)
    {
      oneFilePerBatch = settings.OneFilePerBatch;
      this.settings = settings;
      DataContext = this;
      InitializeComponent();
    }

    public OutputIndexingXmlSettings Settings { get { return settings; } }

    /// <summary>
    /// OneFilePerBatch and OneFilePerDocument are two views of the same flag, so every change
    /// raises notices for both and both radio bindings refresh.
    /// </summary>
    public bool OneFilePerBatch { 
      get { return oneFilePerBatch; } 
      set 
      {
        if (oneFilePerBatch == value)
          return;
        oneFilePerBatch = value;
        OnPropertyChanged("OneFilePerBatch");
        OnPropertyChanged("OneFilePerDocument");
      }
    }
    public bool OneFilePerDocument { 
      get { return !oneFilePerBatch; }
      set 
      { 
        // This setter goes on only when the request differs from the current mode. With
        // oneFilePerBatch true, setting true clears the flag; with it false, setting true returns
        // early.
        if (oneFilePerBatch != value)
          return;
        oneFilePerBatch = !value;
        OnPropertyChanged("OneFilePerBatch");
        OnPropertyChanged("OneFilePerDocument");
      }
    }
    public override void EndEdit()
    {
      Settings.OneFilePerBatch = ctlPerBatch.IsChecked ?? false;
    }

    public override void BeginEdit()
    {
      ctlPerBatch.IsChecked = Settings.OneFilePerBatch;
      ctlPerDocument.IsChecked = !Settings.OneFilePerBatch;
    }
  }

  public partial class IPSxOutputIndexingXmlControl : System.Windows.Controls.UserControl
  {
    public IPSxOutputIndexingXmlControl(OutputIndexingXmlSettings settings)
    {
      // Binds the settings object itself, so edits go straight into it, and this control has no
      // BeginEdit or EndEdit step.
      this.DataContext = settings;
      InitializeComponent();
    }

    public OutputIndexingXmlSettings Settings
    {
      get { return this.DataContext as OutputIndexingXmlSettings; }
    }
  }

  public partial class OutputIndexingCsvControl : EditableControl
  {
    #region Members

    private OutputIndexingXmlSettings _settings;

    private bool _oneFilePerBatch;
    private List<string> _delimiters = new List<string>(new string[] { ";", "," });

    #endregion



    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public OutputIndexingCsvControl(OutputIndexingXmlSettings settings)
    {
      _oneFilePerBatch = settings.OneFilePerBatch;

      _settings = settings;

      DataContext = this;
      this.InitializeComponent();

      ctlDelimiter.ItemsSource = new List<string>(new string[] { ";", "," });
      ctlDelimiter.SelectedItem = settings.Delimiter;


      #region Initialize Values textbox.
      ObservableCollection<ExpressionSample> stand = new ObservableCollection<ExpressionSample>();
      stand.Add(new ExpressionSample("", "Document.Fields.Values"));
      stand.Add(new ExpressionSample("", "Batch.Fields.Values"));
      ctlValues.Samples = null;
      ctlValues.Samples = ExpressionExtension.AddExpressions(ctlValues.Samples, false, true, true, false, false);
      // Each standard sample is inserted at index 0, which puts them in reverse order ahead of the
      // generated expressions: Batch.Fields.Values first, then Document.Fields.Values.
      foreach (ExpressionSample e in stand)
        ctlValues.Samples.Insert(0, e);
      #endregion

      #region Initialize Header textbox.

      // The same collection is reused for the header samples, so it is cleared first. The header
      // box likewise ends with Batch.Fields.Header above Document.Fields.Header.
      stand.Clear();
      stand.Add(new ExpressionSample("", "Document.Fields.Header"));
      stand.Add(new ExpressionSample("", "Batch.Fields.Header"));
      ctlHeader.Samples = null;
      ctlHeader.Samples = ExpressionExtension.AddExpressions(ctlHeader.Samples, false, true, true, false, false);
      foreach (ExpressionSample e in stand)
        ctlHeader.Samples.Insert(0, e);
      #endregion
    }


    #endregion

    #region Properties

    public OutputIndexingXmlSettings Settings
    {
      get { return _settings; }
    }

    public bool OneFilePerBatch
    {
      get { return _oneFilePerBatch; }
      set
      {
        if (_oneFilePerBatch == value)
          return;

        _oneFilePerBatch = value;
        base.OnPropertyChanged("OneFilePerBatch");
        base.OnPropertyChanged("OneFilePerDocument");

      }
    }


    public override void EndEdit()
    {

      // Writes the checkbox state and the combo selection back into the shared settings object. A
      // null checkbox state counts as per document, and an empty selection stores a null
      // delimiter.
      this.Settings.OneFilePerBatch = this.ctlPerBatch.IsChecked ?? false;
      Settings.Delimiter = ctlDelimiter.SelectedItem as string;
    }

    public override void BeginEdit()
    {
      ctlPerBatch.IsChecked = Settings.OneFilePerBatch;
      ctlPerDocument.IsChecked = !Settings.OneFilePerBatch;
    }

    #endregion
  }
}
