/*
 * Holds one shared set of current selections (page, zone, image, image definition, settings and
 * temporary zone) and raises PropertyChanged whenever one of them is replaced through its
 * property. Listeners reach it through Instance. Each setter returns early when given the value it
 * already holds. Clear resets the fields directly instead.
 */
using System;
using System.ComponentModel;

namespace IPSxCore;

public class Selection : INotifyPropertyChanged
{
    private static Selection _instance;
    private Page _currentPage;
    private Zone _currentZone;
    private Image _currentImage;
    private ImageDefinition _currentImageDefinition;
    private Settings _currentSettings;
    private Zone _currentTemporaryZone;

    public static Selection Instance
    {
        get
        {
            // The instance is created on the first read of Instance and reused after that.
            if (_instance == null)
                _instance = new Selection();
            return _instance;
        }
    }

    public void Clear()
    {
        // Writing the fields directly means no PropertyChanged events fire and the outgoing page's
        // FreeImages is not called, unlike with the CurrentPage setter.
        _currentPage = null;
        _currentZone = null;
        _currentImage = null;
        _currentImageDefinition = null;
        _currentSettings = null;
        _currentTemporaryZone = null;
    }

    public Page CurrentPage
    {
        get { return _currentPage; } 
        set
        {
            // Assigning the page already held returns here, so no event fires and that page's
            // images are not freed.
            if (value == this._currentPage)
                return;
            // The outgoing page releases its images before it is replaced. The call is skipped
            // when no page was selected.
            _currentPage?.FreeImages();
            this._currentPage = value;
            OnPropertyChanged("CurrentPage");
        }
    }

    public Zone CurrentZone
    {
        get { return _currentZone; }
        set
        {
            if (value == this._currentZone)
                return;

            this._currentZone = value;
            OnPropertyChanged("CurrentZone");
        }
    }

    public Image CurrentImage
    {
        get { return _currentImage; }
        set
        {
            if (value == this._currentImage)
                return;

            this._currentImage = value;
            OnPropertyChanged("CurrentImage");
        }
    }

    public ImageDefinition CurrentImageDefinition
    {
        get { return _currentImageDefinition; }
        set
        {
            if (value == this._currentImageDefinition)
                return;

            this._currentImageDefinition = value;
            OnPropertyChanged("CurrentImageDefinition");
        }
    }


    public Settings CurrentSettings
    {
        get { return _currentSettings; }
        set
        {
            if (value == this._currentSettings)
                return;

            this._currentSettings = value;
            OnPropertyChanged("CurrentSettings");
        }
    }
    public Zone CurrentTemporaryZone
    {
        get { return _currentTemporaryZone; }
        set
        {
            if (value == this._currentTemporaryZone)
                return;

            this._currentTemporaryZone = value;
            OnPropertyChanged("CurrentTemporaryZone");
        }
    }



    #region PropertyChanged event handlers
    /// <summary>
    /// Keeps subscribers out of serialized copies of the object.
    /// </summary>
    [field:NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;
 
    internal void OnPropertyChanged(string propertyName)
    {
        // The delegate is copied to a local first, so a handler removed between the null check and
        // the call cannot cause a null invocation.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion
}
