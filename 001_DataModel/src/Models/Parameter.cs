/*
 * Stores a named value as a raw byte array in the database; the class is marked serializable and
 * its properties are plain accessors with no notification.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace DataModel.Models {
  [Serializable()]
  public class Parameter {
    private int _id;
    private string _parameterName;
    private byte[] _serializedValue;
    public Parameter() {
    }
    public int Id {
      get {
        return this._id;
      }
      set {
        this._id = value;
      }
    }
    public string ParameterName {
      get {
        return this._parameterName;
      }
      set {
        this._parameterName = value;
      }
    }
    /// <summary>
    /// MaxLength without a number and TypeName "image" map the bytes to an unbounded SQL Server
    /// image column.
    /// </summary>
    [MaxLength]
    [Column(TypeName="image")]
    public byte[] SerializedValue {
      get {
        return this._serializedValue;
      }
      set {
        this._serializedValue = value;
      }
    }
  }
}
