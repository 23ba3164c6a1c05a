using System;

/// <summary>
/// The tutorials data file (Data/Tutorials.json). It holds no tutorials, only its version.
/// </summary>
[Serializable]
public class TutorialsData : DataFile
{
}
