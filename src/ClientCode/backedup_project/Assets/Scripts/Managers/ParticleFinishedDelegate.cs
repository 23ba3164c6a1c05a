/// <summary>
/// Called by ParticleSystemManager when a played particle system has finished, with the argument
/// given when it was played (ParticleSystemManager passes its TileAction).
/// </summary>
public delegate void ParticleFinishedDelegate(object arg);
