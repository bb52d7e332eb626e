/*
 * Names a pipe by joining a prefix, a listener type, a process id and a random Guid with dots, and
 * parses such names back. Identity rests on the Guid alone, so Equals and GetHashCode ignore the
 * other fields.
 */
using System;
using System.Diagnostics;


namespace Devart.Common.Ipc {

[CLSCompliant(true)]
public class PipeIdentifier : IEquatable<PipeIdentifier>
{
  public Guid guid;
  private ListenerType listenerType;
  private int processId;
  private string pipePrefix;

  private PipeIdentifier() { }

  public ListenerType ListenerType {
    get { return listenerType; }
  }

  public Guid Guid {
    get { return guid; }
  }

  public int ProcessId {
    get { return processId; }
  }

  public string PipeName {
    get {
      // For example, prefix P, type 1, process 4242 and guid g give "P.1.4242.g", with the type
      // written as its integer value.
      return string.Format(@"{0}.{1}.{2}.{3}", pipePrefix, (int)ListenerType, ProcessId, Guid);
    }
  }

  public static PipeIdentifier Create(string aPipePrefix, ListenerType listenerType) {
    var id = new PipeIdentifier();
    id.pipePrefix = aPipePrefix;
    id.listenerType = listenerType;
    id.processId = Process.GetCurrentProcess().Id;
    id.guid = Guid.NewGuid();

    return id;
  }

  public static PipeIdentifier Parse(string aPipePrefix, string text) {
    if (text != null) {
      var parts = text.Split('.');
      // Exactly four parts are required, so a prefix that itself contains a dot never parses.
      if (parts.Length == 4 && parts[0] == aPipePrefix) {
        try {
          var result = new PipeIdentifier();
          result.pipePrefix = aPipePrefix;
          // Any integer is accepted here, including values that have no named ListenerType member.
          result.listenerType = (ListenerType)Int32.Parse(parts[1]);
          result.processId = Int32.Parse(parts[2]);
          result.guid = new Guid(parts[3]);
          return result;
        } catch ( FormatException) {
        }
      }
    }
    // Null text, the wrong number of parts, another prefix, or a badly formatted number or guid
    // all give null.
    return null;
  }

  public override string ToString() {
    return PipeName;
  }

  public override int GetHashCode() {
    return Guid.GetHashCode();
  }

  public override bool Equals(object obj) {
    return Equals(obj as PipeIdentifier);
  }

  public bool Equals(PipeIdentifier other) {
    return (other != null) && other.Guid == this.Guid;
  }

}

} // namespace
