/*
 * Bundles a chord's notes, tile size and row, which stay null or zero until SetData runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chord
{
    public Chord()
    {
    }

    public List<Note> Notes { get; private set; }
    public int SizeOfTile { get; private set; }
    public int Row { get; private set; }

    /// <summary>
    /// Keeps the caller's list reference, so later changes to that list show through Notes.
    /// </summary>
    public void SetData(List<Note> notes, int sizeOfTile, int row)
    {
        Notes = notes;
        SizeOfTile = sizeOfTile;
        Row = row;
    }
}
