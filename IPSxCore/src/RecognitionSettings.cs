/*
 * Abstract base for recognition settings that holds shared flags and an anchor point, raises
 * PropertyChanged on each real change and counts those notifications in Ticket. Settings persist
 * as XML attributes: Write emits them and SetAttribute parses them back one name at a time, with
 * derived classes supplying Read. Copy and Clone reuse that same path, writing the source into a
 * temporary element and reading it back into the target after SetDefault.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using IPSxCore;
using WPFLocalizeExtension.Engine;
namespace IPSxCore
{
	/// <summary>
	/// Defines the declaration of RecognitionSettings.
	/// </summary>
	public abstract class RecognitionSettings : ICloneable, INotifyPropertyChanged
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Point anchor = new Point(0, 0);
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int ticket;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isDirty;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isDetectingOrientation;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isAnchor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isRemovingFormat;
	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	    private bool isRemovingSpaces;

        /// <summary>
        /// Grows by one per notifying call, and only while a PropertyChanged handler is attached,
        /// so changes made with no subscriber are not counted.
        /// </summary>
        public int Ticket => ticket;

        public bool IsDirty
		{
			get
			{
				return isDirty;
			}
			set
			{
				if (!value.Equals(isDirty))
				{
					isDirty = value;
					OnPropertyChanged("IsDirty");
				}
			}
		}

		public bool IsDetectingOrientation
		{
			get
			{
				return isDetectingOrientation;
			}
			set
			{
				if (!value.Equals(isDetectingOrientation))
				{
					isDetectingOrientation = value;
					OnPropertyChanged("IsDetectingOrientation");
				}
			}
		}

		public bool IsAnchor
		{
			get
			{
				return isAnchor;
			}
			set
			{
				if (!value.Equals(isAnchor))
				{
					isAnchor = value;
					OnPropertyChanged("IsAnchor");
				}
			}
		}

		public Point Anchor
		{
			get
			{
				return anchor;
			}
			set
			{
                // IsDirty is cleared on every assignment, including one that leaves the point
                // unchanged; IsAnchor is not touched here.
                this.IsDirty = false;
				if (value.X == anchor.X && value.Y == anchor.Y)
					return;
                
				// The stored point is updated field by field rather than replaced.
				anchor.X = value.X;
				anchor.Y = value.Y;

				OnPropertyChanged("Anchor");
			}
		}

        public bool IsRemovingFormat
        {
            get { return isRemovingFormat; }
            set
            {
                if (value == IsRemovingFormat)
                    return;

                isRemovingFormat = value;

                OnPropertyChanged("IsRemovingFormat");
            }
        }

	    public bool IsRemovingSpaces
	    {
	        get { return isRemovingSpaces; }
	        set
	        {
	            if (value == IsRemovingSpaces)
	                return;

	            isRemovingSpaces = value;

	            OnPropertyChanged("IsRemovingSpaces");
	        }
	    }

		protected RecognitionSettings()
		{
		}

		public abstract void Read(XmlReader xml);

		/// <summary>
		/// Adds attributes to an element the caller has already opened. False flags are omitted,
		/// and the anchor is written only when IsAnchor is true, so a reader must start from
		/// defaults to restore omitted values.
		/// </summary>
		public virtual void Write(XmlWriter xml)
        {
            if (IsRemovingFormat) xml.WriteAttributeString("isRemovingFormat", true.ToString());

	        if (IsRemovingSpaces) xml.WriteAttributeString("isRemovingSpaces", true.ToString());

            if (IsAnchor)
            {
                xml.WriteAttributeString("anchorX", anchor.X.ToString());
                xml.WriteAttributeString("anchorY", anchor.Y.ToString());
            }
		}

		/// <summary>
		/// Names are matched ignoring case and unknown names are ignored. bool.Parse and int.Parse
		/// throw on text they cannot parse, such as "yes" or an empty string.
		/// </summary>
		public virtual void SetAttribute(string name, string value)
        {
			if (name.Equals("isRemovingFormat", StringComparison.InvariantCultureIgnoreCase))
            {
                IsRemovingFormat = Boolean.Parse(value);
            }
	        else if (name.Equals("isRemovingSpaces", StringComparison.InvariantCultureIgnoreCase))
	        {
		        IsRemovingSpaces = bool.Parse(value);
	        }
			if (name.Equals("anchorX", StringComparison.InvariantCultureIgnoreCase))
            {
				// The anchor fields are set directly, bypassing the Anchor setter, so no "Anchor"
				// notification is raised and IsDirty is left as it is; reading either coordinate
				// marks the zone as anchored.
				IsAnchor = true;
                anchor.X = int.Parse(value);
				return;
            }
			if (name.Equals("anchorY", StringComparison.InvariantCultureIgnoreCase))
            {
				IsAnchor = true;
                anchor.Y = int.Parse(value);
				return;
            }
		}

		/// <summary>
		/// Resets the flags only; the anchor coordinates keep their current values.
		/// </summary>
		public virtual void SetDefault()
		{
			IsDirty = false;
			IsDetectingOrientation = false;
			IsAnchor = false;
            IsRemovingFormat = false;
            IsRemovingSpaces = false;

        }

		public virtual void Copy(RecognitionSettings other)
        {
            // Serializes the source into a temporary "zone" element in memory.
            StringBuilder buffer = new StringBuilder(1024);
            using (XmlWriter xml = XmlWriter.Create(buffer))
			{
                xml.WriteStartElement("zone");
                other.Write(xml);
                xml.WriteEndElement();
                xml.Close();
            }

            // Needed because Write omits false flags: without this reset, a flag already true on
            // this object would survive a copy from a source where it is false.
            SetDefault();

            using (XmlReader xml = XmlReader.Create(new StringReader(buffer.ToString())))
			{
                // Positions the reader on the "zone" element so that Read sees its attributes.
                xml.MoveToContent();
                Read(xml);
                xml.Close();
            }
		}

        public virtual object Clone()
        {
            // Requires the runtime type to have a parameterless constructor that Activator can
            // call.
            RecognitionSettings o = Activator.CreateInstance(this.GetType()) as RecognitionSettings;
            o.Copy(this);
			return o;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				ticket++;
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// One call adds one to the ticket, however many names it raises.
		/// </summary>
		protected void OnPropertyChanged(string property1Name, string property2Name)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				ticket++;
				propertyChanged(this, new PropertyChangedEventArgs(property1Name));
                propertyChanged(this, new PropertyChangedEventArgs(property2Name));
            }
		}

		protected void OnPropertyChanged(string property1Name, string property2Name, string property3Name)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				ticket++;
                propertyChanged(this, new PropertyChangedEventArgs(property1Name));
				propertyChanged(this, new PropertyChangedEventArgs(property2Name));
				// Only the third name may be null and be skipped; the first two are always raised.
				if (property3Name != null)
					propertyChanged(this, new PropertyChangedEventArgs(property3Name));
			}
		}

		protected void OnAllPropertyChanged()
		{
			// A null property name tells listeners that all properties may have changed.
			OnPropertyChanged((string)null);
		}
	}
}
