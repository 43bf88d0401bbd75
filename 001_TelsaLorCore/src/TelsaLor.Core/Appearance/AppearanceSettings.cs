/*
 * Defines AccentKind, the three ways an accent can be chosen.
 */
namespace TelsaLor.Core.Appearance;

public enum AccentKind { System, Preset, Custom }
