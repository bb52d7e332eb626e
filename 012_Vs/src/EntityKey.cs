/*
 * An immutable value pairing an entity Guid with an integer version; equality and hashing both use
 * the two fields, so it works as a dictionary or set key.
 */
#nullable disable
using System;

internal struct EntityKey : IEquatable<EntityKey> {
    readonly Guid entityId;
    readonly int version;

    public EntityKey(Guid entityId, int version) {
        this.entityId = entityId;
        this.version = version;
    }

    public Guid GetEntityId() {
        return entityId;
    }

    public int GetVersion() {
        return version;
    }

    public static bool operator ==(EntityKey left, EntityKey right) {
        return left.Equals(right);
    }

    public static bool operator !=(EntityKey left, EntityKey right) {
        return !left.Equals(right);
    }

    /// <summary>
    /// Combines both field hashes with XOR, so equal keys always hash alike.
    /// </summary>
    public override int GetHashCode() {
        return version.GetHashCode() ^ entityId.GetHashCode();
    }

    public override bool Equals(object obj) {
        // Null or any other type returns false.
        return obj is EntityKey && Equals((EntityKey)obj);
    }

    public bool Equals(EntityKey other) {
        return version == other.version && entityId == other.entityId;
    }
}
