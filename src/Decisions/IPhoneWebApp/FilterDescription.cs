/*
 * Folder-listing filter kept in session: a type name, and whether hidden items are shown.
 */
using System;

namespace Decisions.IPhoneWebApp
{
  [Serializable]
  public class FilterDescription {
    public FilterDescription(string filterClass, bool showHidden) {
      TypeName = filterClass;
      ShowHidden = showHidden;
    }

    public string TypeName { get; set; }
    public bool ShowHidden { get; set; }

    public bool IsFilterSet {
      get {
        // Example: an empty name with false counts as unset; a type name or ShowHidden true sets
        // it.
        return !string.IsNullOrEmpty(TypeName) || ShowHidden;
      }
    }
  }
}
