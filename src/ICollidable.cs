namespace ZeroGame
{
    /// <summary>
    /// Holds effects that this object triggers on being hit.
    /// Each effect corresponds to a certain particle system
    /// of fixed ID.
    /// </summary>
    public enum ParticleSystems
    {
        /// <summary>
        /// None means no particles are spawned on hit.
        /// </summary>
        None,
        /// <summary>
        /// Member order fixes each value, and each effect maps to a particle system of fixed ID, so
        /// reordering changes IDs.
        /// </summary>
        HumanHit,
        Tracer
    };

    /// <summary>
    /// Objects that should take part in collision.
    /// </summary>
    public interface ICollidable : IWorldObject
    {
        /// <summary>
        /// Particles to spawn when this object is hit.
        /// </summary>
        ParticleSystems OnHitParticles { get; }
    }
}
