/*
 * Maps code outline elements to positions in one icon strip that is loaded once from an embedded
 * resource. GetIconIndex takes a base position from the element's type. For descriptions that
 * carry modifiers, it then shifts that position by fixed offsets for static and for visibility.
 */
using System;
using System.Drawing;
using System.Reflection;

using Devart.FileCompare;

internal static class CodeIcons {
  /// <summary>
  /// Loaded once, on the class's first use, and shared by every caller through GetIcons, so no
  /// caller should dispose it.
  /// </summary>
  private static readonly Image _icons = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.hz(1687577888)));

  public static Image GetIcons() {
    return _icons;
  }

  /// <summary>
  /// Returns -1 for a null element or for a type without a case; any other result is a base value
  /// plus modifier offsets.
  /// </summary>
  public static int GetIconIndex(CodeElement element) {
    int index = -1;
    if (element != null) {
      switch (element.Description.Type) {
        case ElementType.Root:
          index = 0;
          break;
        case ElementType.Import:
          index = 151;
          break;
        case ElementType.Namespace:
          index = 1;
          break;
        case ElementType.Interface:
          index = 13;
          break;
        case ElementType.Class:
          index = 7;
          break;
        case ElementType.Struct:
          index = 19;
          break;
        case ElementType.Enum:
          index = 25;
          break;
        case ElementType.Delegate:
          index = 31;
          break;
        case ElementType.Method:
          index = 61;
          break;
        case ElementType.Property:
          index = 103;
          break;
        case ElementType.Event:
          index = 139;
          break;
        case ElementType.Field:
          index = 85;
          break;
        default:
          index = -1;
          break;
      }
    }

    // Offsets add up: a private static method gets 61 + 6 + 4 = 71. Public adds nothing, and a
    // description that is not an IModifierableElement keeps its base value.
    if (index != -1) {
      IModifierableElement modifierable = element.Description as IModifierableElement;
      if (modifierable != null) {
        if (modifierable.IsStatic)
          index += 6;

        switch (modifierable.VisibilityModifier) {
          case AccessType.Internal:
            index++;
            break;
          case AccessType.Protected:
          case AccessType.ProtectedInternal:
            index += 3;
            break;
          case AccessType.Private:
            index += 4;
            break;
        }
      }
    }
    return index;
  }
}
