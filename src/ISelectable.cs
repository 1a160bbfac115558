/*
 * Sizing, index selection with a success flag, index offset, item adding with optional offset, and
 * per-index enum state.
 */
using UnityEngine;

public interface ISelectable
{
    void PreDisable();

    void SetSize(int value);

    bool SetIndex(int index);

    void SetIndexOffset(int offset);

    void AddItem(GameObject newItem, int positionOffset = 0);

    void SetState(int index, System.Enum state);
}
