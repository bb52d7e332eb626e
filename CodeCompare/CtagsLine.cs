/*
 * Parses one tab-separated ctags output line into a name plus tagged fields, which are read later
 * through getters. The first field is the name; every other field is split at its first colon into
 * a key and a value, and the key is compared with StringTable keys. Access, base types and
 * parameters are derived on demand from the stored text.
 */
using System;
using System.Collections.Generic;

using Devart.FileCompare;

internal sealed class CtagsLine {
  private AccessType? _access;
  private string _name;
  private string _displayName;
  private string _language;
  private int _lineNumber;
  private string _kind;
  private string _typeReference;
  private string _baseTypes;
  private string _parameterText;

  /// <summary>
  /// A null or empty line leaves every field at its default (line number 0, strings null). Fields
  /// without a colon are skipped, unknown keys are ignored, and a repeated key overwrites the
  /// earlier value.
  /// </summary>
  public CtagsLine(string line) {
    if (!string.IsNullOrEmpty(line)) {
      string[] fields = line.Split(new char[] { '\t' });
      SetName(fields[0]);
      for (int i = 1; i < fields.Length; i++) {
        int separator = fields[i].IndexOf(':');
        if (separator < 0)
          continue;

        string key = fields[i].Substring(0, separator);
        string value = fields[i].Substring(separator + 1, fields[i].Length - separator - 1);

        if (key == StringTable.hz(1687581885)) {
          SetLanguage(value);
        }
        else if (key == StringTable.hz(1687581862)) {
          int lineNumber;
          // Stored one lower than the given value, so 12 becomes 11; text that does not parse
          // stores -1.
          if (int.TryParse(value, out lineNumber))
            SetLineNumber(lineNumber - 1);
          else
            SetLineNumber(-1);
        }
        else if (key == StringTable.hz(1687581907)) {
          SetKind(value);
        }
        else if (key == StringTable.hz(1687581918)) {
          SetTypeReference(value);
        }
        else if (key == StringTable.hz(1687581941)) {
          SetBaseTypes(value);
        }
        else if (key == StringTable.hz(1687582047) || key == StringTable.hz(1687582026)) {
          // Two different keys both lead here.
          ApplyScope(value);
        }
        else if (key == StringTable.hz(1687581922)) {
          SetParameterText(value);
        }
      }
    }
  }

  /// <summary>
  /// Keeps the bare name as the display name and makes the name a formatted join of scope and name.
  /// Only for two particular display names is the display name also prefixed, with the scope text
  /// starting two characters after the last separator match.
  /// </summary>
  private void ApplyScope(string scope) {
    SetDisplayName(GetName());
    SetName(string.Format(StringTable.hz(1687581458), scope, GetName()));
    if (GetDisplayName() != StringTable.hz(1687581443) && GetDisplayName() != StringTable.hz(1687581453))
      return;

    int index = scope.LastIndexOf(StringTable.hz(1687581495));
    if (index < 0)
      return;

    SetDisplayName(string.Format(StringTable.hz(1687581458), scope.Substring(index + 2, scope.Length - index - 2), GetDisplayName()));
  }

  public string GetName() {
    return _name;
  }

  private void SetName(string value) {
    _name = value;
  }

  public string GetDisplayName() {
    return _displayName;
  }

  private void SetDisplayName(string value) {
    _displayName = value;
  }

  public string GetLanguage() {
    return _language;
  }

  public void SetLanguage(string value) {
    _language = value;
  }

  public int GetLineNumber() {
    return _lineNumber;
  }

  private void SetLineNumber(int value) {
    _lineNumber = value;
  }

  public string GetKind() {
    return _kind;
  }

  private void SetKind(string value) {
    _kind = value;
  }

  public string GetTypeReference() {
    return _typeReference;
  }

  private void SetTypeReference(string value) {
    _typeReference = value;
  }

  public string GetBaseTypes() {
    return _baseTypes;
  }

  private void SetBaseTypes(string value) {
    _baseTypes = value;
  }

  public string GetParameterText() {
    return _parameterText;
  }

  private void SetParameterText(string value) {
    _parameterText = value;
  }

  /// <summary>
  /// Derived from the kind on the first call and cached. SetAccess overrides the value and prevents
  /// the derivation; any other kind gives None.
  /// </summary>
  public AccessType GetAccess() {
    if (!_access.HasValue) {
      string kind = GetKind();
      if (kind == StringTable.hz(1687581502))
        _access = AccessType.Private;
      else if (kind == StringTable.hz(1687581484))
        _access = AccessType.Public;
      else if (kind == StringTable.hz(1687581531))
        _access = AccessType.Protected;
      else
        _access = AccessType.None;
    }
    return _access.Value;
  }

  public void SetAccess(AccessType value) {
    _access = value;
  }

  /// <summary>
  /// Splits on commas without trimming, so "A, B" yields "A" and " B"; null or empty text gives an
  /// empty list.
  /// </summary>
  public List<string> GetBaseTypeList() {
    if (string.IsNullOrEmpty(GetBaseTypes()))
      return new List<string>();
    return new List<string>(GetBaseTypes().Split(new char[] { ',' }));
  }

  public List<Parameter> ParseParameters() {
    List<Parameter> result = new List<Parameter>();
    string text = GetParameterText();
    if (!string.IsNullOrEmpty(text)) {
      // Strips at most one leading '(' and one trailing ')' before splitting on commas.
      int start = text[0] == '(' ? 1 : 0;
      int end = text[text.Length - 1] == ')' ? 1 : 0;
      foreach (string item in text.Substring(start, text.Length - start - end).Split(new char[] { ',' })) {
        string parameter = item;
        // Text from the last '=' onward is dropped, then the last space splits the rest in two:
        // "string b = x" gives ("string", "b").
        int index = parameter.LastIndexOf('=');
        if (index >= 0)
          parameter = parameter.Substring(0, index).Trim();

        index = parameter.LastIndexOf(' ');
        // Index 0 is excluded so that " b", with only a leading space, gives ("", "b").
        if (index > 0)
          result.Add(new Parameter(parameter.Substring(0, index).Trim(), parameter.Substring(index + 1, parameter.Length - index - 1).Trim()));
        else
          result.Add(new Parameter(string.Empty, parameter.Trim()));
      }
    }
    return result;
  }

  public bool HasTypeReference() {
    return GetTypeReference() != null && GetTypeReference().IndexOf(StringTable.hz(1687581515)) >= 0;
  }
}
