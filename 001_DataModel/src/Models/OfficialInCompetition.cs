/*
 * Links one Official to one Competition under one Role, with an optional ExternalId. Its
 * properties are plain and raise no change notifications.
 */
using System.ComponentModel.DataAnnotations;
namespace DataModel.Models {
  public class OfficialInCompetition {
    private int _id;
    private string _externalId;
    private Role _role;
    private Competition _competition;
    private Official _official;
    public int Id {
      get {
        return this._id;
      }
      set {
        this._id = value;
      }
    }
    public string ExternalId {
      get {
        return this._externalId;
      }
      set {
        this._externalId = value;
      }
    }
    /// <summary>
    /// Required on each navigation property makes Entity Framework treat the relationship as
    /// mandatory, and validation fails when saving if one of them is null.
    /// </summary>
    [Required]
    public virtual Role Role {
      get {
        return this._role;
      }
      set {
        this._role = value;
      }
    }
    [Required]
    public virtual Competition Competition {
      get {
        return this._competition;
      }
      set {
        this._competition = value;
      }
    }
    [Required]
    public virtual Official Official {
      get {
        return this._official;
      }
      set {
        this._official = value;
      }
    }
  }
}
