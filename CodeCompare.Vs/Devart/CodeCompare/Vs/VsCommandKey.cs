/*
 * Immutable key pairing a command-set Guid with a command ID; equality and hashing cover both
 * fields, so it works as a dictionary key.
 */
using System;

namespace Devart.CodeCompare.Vs {
	internal struct VsCommandKey : IEquatable<VsCommandKey> {
		readonly Guid _commandSetGuid;
		readonly int _commandID;

		public VsCommandKey(Guid commandSetGuid, int commandID) {
			_commandSetGuid = commandSetGuid;
			_commandID = commandID;
		}

		public Guid CommandSetGuid {
			get { return _commandSetGuid; }
		}

		public int CommandID {
			get { return _commandID; }
		}

		public static bool operator ==(VsCommandKey first, VsCommandKey second) {
			return first.Equals(second);
		}

		public static bool operator !=(VsCommandKey first, VsCommandKey second) {
			return !first.Equals(second);
		}

		/// <summary>
		/// Equal keys hash equally, while different keys can still collide under XOR.
		/// </summary>
		public override int GetHashCode() {
			return _commandID.GetHashCode() ^ _commandSetGuid.GetHashCode();
		}

		public override bool Equals(object obj) {
			return obj is VsCommandKey && Equals((VsCommandKey) obj);
		}

		public bool Equals(VsCommandKey other) {
			return _commandID == other._commandID && _commandSetGuid == other._commandSetGuid;
		}
	}
}
