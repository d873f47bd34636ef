/*
 * Serializable pairing of a Settings object with a version string.
 */
using System;

[Serializable]
public class GameSettings
{
    public Settings Settings;
    public string Version;
}
