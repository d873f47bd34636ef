/*
 * Serializable settings type with no fields declared in its body.
 */
using System;

[Serializable]
public class Settings
{
}
