/*
 * Pairs a SetChange with a SetAction; copying a SetMove copies both structs.
 */
using UnityEngine;

public struct SetMove {
    public SetChange change;
    public SetAction action;
}
