/*
 * Immutable value record pairing a child name with three integer positions.
 */
namespace DorsaRix.Pac19Helper;

internal readonly record struct ChildInfo(string Name, int Offset, int Length, int TableOffset);
