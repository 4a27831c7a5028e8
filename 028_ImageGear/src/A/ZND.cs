/*
 * Parameterless void delegate: handlers receive no arguments and return nothing.
 */
namespace A;

internal delegate void ZND();
