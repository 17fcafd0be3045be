/*
 * Holds one mark row that links a Participant, Round, Dance and judging Official, along with an
 * integer mark, a double Mark20, a component number and five double values MarkA to MarkE. Each
 * setter assigns and raises PropertyChanged only when the new value differs from the stored one,
 * so a bound view is not refreshed by repeated assignments of the same value. HasError is a flag
 * for the view only and is not stored in the database.
 */
using System;
using System.ComponentModel;
namespace DataModel.Models {
  public class Marking : INotifyPropertyChanged {
    private int _id;
    private int _mark;
    private double _mark20;
    private int _markingComponent;
    private double _markA;
    private double _markB;
    private double _markC;
    private double _markD;
    private double _markE;
    private System.Nullable<System.DateTime> _created;
    private Participant _participant;
    private Round _round;
    private Dance _dance;
    private Official _judge;
    private bool _hasError;
    /// <summary>
    /// Keeps the event's backing delegate field out of serialization, so serializing a Marking does
    /// not try to serialize its subscribers.
    /// </summary>
    [field: NonSerialized()]
    public event PropertyChangedEventHandler PropertyChanged;
    public int Id {
      get {
        return _id;
      }
      set {
        if ((_id != value)) {
          _id = value;
          OnPropertyChanged("Id");
        }
      }
    }
    public int Mark {
      get {
        return _mark;
      }
      set {
        if ((_mark != value)) {
          _mark = value;
          OnPropertyChanged("Mark");
        }
      }
    }
    public double Mark20 {
      get {
        return _mark20;
      }
      set {
        // Double comparison: assigning NaN raises the event every time, because NaN != NaN is
        // true.
        if ((_mark20 != value)) {
          _mark20 = value;
          OnPropertyChanged("Mark20");
        }
      }
    }
    public int MarkingComponent {
      get {
        return _markingComponent;
      }
      set {
        if ((_markingComponent != value)) {
          this._markingComponent = value;
          OnPropertyChanged("MarkingComponent");
        }
      }
    }
    public double MarkA {
      get {
        return _markA;
      }
      set {
        if ((_markA != value)) {
          _markA = value;
          OnPropertyChanged("MarkA");
        }
      }
    }
    public double MarkB {
      get {
        return _markB;
      }
      set {
        if ((_markB != value)) {
          _markB = value;
          OnPropertyChanged("MarkB");
        }
      }
    }
    public double MarkC {
      get {
        return _markC;
      }
      set {
        if ((_markC != value)) {
          _markC = value;
          OnPropertyChanged("MarkC");
        }
      }
    }
    public double MarkD {
      get {
        return _markD;
      }
      set {
        if ((_markD != value)) {
          _markD = value;
          OnPropertyChanged("MarkD");
        }
      }
    }
    public double MarkE {
      get {
        return _markE;
      }
      set {
        if ((_markE != value)) {
          _markE = value;
          OnPropertyChanged("MarkE");
        }
      }
    }
    public System.Nullable<System.DateTime> Created {
      get {
        return this._created;
      }
      set {
        // Nullable comparison treats two nulls as equal, so assigning null while Created is
        // already null raises nothing.
        if ((_created != value)) {
          _created = value;
          OnPropertyChanged("Created");
        }
      }
    }
    /// <summary>
    /// The navigation properties are virtual so that Entity Framework proxies can override them,
    /// for example to lazy-load the related row.
    /// </summary>
    public virtual Participant Participant {
      get {
        return this._participant;
      }
      set {
        if ((_participant != value)) {
          _participant = value;
          OnPropertyChanged("Participant");
        }
      }
    }
    public virtual Round Round {
      get {
        return this._round;
      }
      set {
        if ((_round != value)) {
          _round = value;
          OnPropertyChanged("Round");
        }
      }
    }
    public virtual Dance Dance {
      get {
        return this._dance;
      }
      set {
        if ((_dance != value)) {
          _dance = value;
          OnPropertyChanged("Dance");
        }
      }
    }
    public virtual Official Judge {
      get {
        return this._judge;
      }
      set {
        if ((_judge != value)) {
          _judge = value;
          OnPropertyChanged("Judge");
        }
      }
    }
    /// <summary>
    /// NotMapped excludes HasError from the database mapping, so its value lives only in memory.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute()]
    public bool HasError {
      get {
        return this._hasError;
      }
      set {
        if ((_hasError != value)) {
          _hasError = value;
          OnPropertyChanged("HasError");
        }
      }
    }
    /// <summary>
    /// The delegate is copied to a local first, so if the last subscriber unsubscribes between the
    /// null check and the call, the call still does not hit a null reference.
    /// </summary>
    public virtual void OnPropertyChanged(string propertyName) {
      System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
      if ((handler != null)) {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
