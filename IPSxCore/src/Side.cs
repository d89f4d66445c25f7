using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace IPSxCore;

public class Side : INotifyPropertyChanged
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    List<System.Guid> operations;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool isSelected;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool isDirty;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool isDeleted;

    /// <summary>
    /// Null until AddOperation, ReadFields or Copy creates the list, so callers must handle null.
    /// </summary>
    public IEnumerable<System.Guid> Operations
    {
        get { return operations; }
    }

    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            if (value == this.isSelected)
                return;
            this.isSelected = value;
            OnPropertyChanged("IsSelected");
        }
    }

    /// <summary>
    /// Used internally to mark a side as a work in progress. Should pretty much
    /// always be false unless we are in the midst of an operation. Allows us
    /// to cancel specific operations, for one page if desired. For example
    /// if you roll the image and change your mind on one page.
    /// </summary>
    public bool IsDirty
    {
        get { return isDirty; }
        set
        {
            if (value == this.isDirty)
                return;
            this.isDirty = value;
            OnPropertyChanged("IsDirty");
        }
    }

    /// <summary>
    /// Used internally to mark a side as deleted by during editing.
    /// </summary>
    public bool IsDeleted
    {
        get { return isDeleted; }
        set
        {
            if (value == this.isDeleted)
                return;
            this.isDeleted = value;
            OnPropertyChanged("IsDeleted");
        }
    }

    #region PropertyChanged event handlers
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    internal void OnPropertyChanged(string name)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
    #endregion

    public void ClearOperations() 
    {
        if (operations != null)
            operations.Clear();
    }
    public void AddOperation(System.Guid guid)
    {
        if (operations == null)
            operations = new List<System.Guid>();
        operations.Add(guid);
    }

    #region serialization
    /// <summary>
    /// Layout is an Int32 count, then count 16-byte GUIDs, then a Boolean deleted flag only when
    /// version is above 263.
    /// </summary>
    internal bool ReadFields(BinaryReader reader, uint version)
    {
        int count = reader.ReadInt32();
        Stream stream = reader.BaseStream;
        // Rejects negative counts and, on seekable streams, counts larger than the remaining bytes
        // allow. For example, 100 bytes left permits at most 6 GUIDs (100 / 16).
        if (count < 0 || (stream.CanSeek && count > (stream.Length - stream.Position) / 16))
            throw new InvalidDataException("Invalid operation count in side data.");
        // Capacity is taken from count only when the bound above was checked.
        operations = stream.CanSeek ? new List<System.Guid>(count) : new List<System.Guid>();
        for (int i=0; i<count; i++)
            operations.Add(new System.Guid(reader.ReadBytes(16)));

        // Older data carries no deleted flag, so IsDeleted keeps its current value.
        if (version > 263)
            this.IsDeleted = reader.ReadBoolean();

        return true;
    }

    /// <summary>
    /// A null list is written as count 0, which reads back as an empty list. The deleted flag is
    /// always written.
    /// </summary>
    internal bool WriteFields(BinaryWriter writer)
    {
        int count = 0;
        if (operations != null)
            count = operations.Count;
        writer.Write(count);
        for (int i=0; i<count; i++)
            writer.Write(operations[i].ToByteArray());

        writer.Write(IsDeleted);

        return true;
    }
    #endregion

    /// <summary>
    /// Copy the state of another page's side into this side. It is a deep copy.
    /// </summary>
    public void Copy(Side other)
    {
        // Goes through the property, so a change notice can fire. Selection and dirty flags are
        // not copied. If other has no list, this side keeps its own list, now emptied.
        this.IsDeleted = other.IsDeleted;
        this.ClearOperations();
        if (other.operations != null)
        {
            operations = new List<System.Guid>(other.operations.Capacity);
            foreach (System.Guid guid in other.operations)
                this.AddOperation(guid);
        }
    }
}
