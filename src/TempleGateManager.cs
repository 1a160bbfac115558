/*
 * Wires every symbol detector's select and unselect events to one handler that recomputes which
 * symbol type is matched. A match type stays as long as at least two detectors hold symbols of
 * that type; otherwise the first type found on two or more detectors takes its place. Detectors
 * holding the match type are shown as matched and the rest as selected. When every detector
 * matches, the solved event fires, and losing that full match fires the remove event once.
 */
using UnityEngine;
using UnityEngine.Events;

public class TempleGateManager : MonoBehaviour
{
    [SerializeField]
    private TempleSymbolDetector[] symbolDetectors;

    [Header("On Open Gate Event")]
    public UnityEvent OnPuzzleSolved;
    [Header("On Open Gate Event")]
    public UnityEvent OnRemoveSolution;

    private bool currentMatchState;

    private TempleSymbolType currentMatchType = TempleSymbolType.NONE;

    /// <summary>
    /// Remembers whether the last update had the full combination, so OnRemoveSolution fires only
    /// on the change from solved to unsolved.
    /// </summary>
    private bool rightCombinationOn;

    private void Awake()
    {
        // Listeners are added in Awake, so the array must be filled in the inspector with no null
        // entries.
        for (int i = 0; i < symbolDetectors.Length; i++)
        {
            symbolDetectors[i].OnSymbolSelected.AddListener(OnSelectSymbol);
            symbolDetectors[i].OnSymbolUnselected.AddListener(OnDeselectSymbol);
        }
    }

    public void OnSelectSymbol()
    {
        ProcessMatch();
    }

    public void OnDeselectSymbol()
    {
        ProcessMatch();
    }

    private bool SearchForAnotherMatch(TempleSymbolDetector templeSymbolDetector)
    {
        bool matchType = false;

        if (templeSymbolDetector.CurrentSymbol == null)
        {
            return matchType;
        }

        for (int i = 0; i < symbolDetectors.Length; i++)
        {
            if (templeSymbolDetector != symbolDetectors[i] && symbolDetectors[i].CurrentSymbol != null)
            {
                matchType = templeSymbolDetector.CurrentSymbol.GetSymbolType() == symbolDetectors[i].CurrentSymbol.GetSymbolType();

                if (matchType)
                {
                    return matchType;
                }
            }
        }
        return matchType;
    }

    private void ProcessMatch()
    {
        // Keeping a still-valid type stops the match from jumping to another pair; with A, A, B, B
        // held and A current, A stays.
        if (ValidateCurrentMatch())
        {
            UpdateSymbols();
        }
        else
        {
            // The reset comes before the search, so if no type appears twice, currentMatchType
            // stays NONE.
            currentMatchType = TempleSymbolType.NONE;
            currentMatchState = false;
            SearchForNewMatch();
            UpdateSymbols();
        }
    }

    private bool ValidateCurrentMatch()
    {
        int count = 0;

        for (int i = 0; i < symbolDetectors.Length; i++)
        {
            if (symbolDetectors[i].CurrentSymbol == null)
            {
                continue;
            }

            if (symbolDetectors[i].CurrentSymbol.GetSymbolType() == currentMatchType)
            {
                count++;
            }
        }

        // Needs at least two held symbols of the current type; empty detectors are skipped.
        return count > 1;
    }

    private void SearchForNewMatch()
    {
        TempleSymbolType outType = TempleSymbolType.NONE;

        int count = 0;

        for (int i = 0; i < symbolDetectors.Length; i++)
        {
            if (symbolDetectors[i].CurrentSymbol == null)
            {
                continue;
            }

            // Types are tried in detector order and the first with a partner wins; with A, B, B, A
            // finds no partner and B is chosen.
            outType = symbolDetectors[i].CurrentSymbol.GetSymbolType();

            count = 0;

            for (int j = 0; j < symbolDetectors.Length; j++)
            {
                if (symbolDetectors[j].CurrentSymbol == null)
                {
                    continue;
                }

                // A detector must not count itself, so any count above zero means another detector
                // holds the same type.
                if (i == j)
                {
                    continue;
                }

                if (symbolDetectors[j].CurrentSymbol.GetSymbolType() == outType)
                {
                    count++;
                }
            }

            if (count > 0)
            {
                currentMatchState = true;
                currentMatchType = outType;
                return;
            }
        }
    }

    private void UpdateSymbols()
    {
        int count = 0;

        for (int i = 0; i < symbolDetectors.Length; i++)
        {
            if (symbolDetectors[i].CurrentSymbol == null)
            {
                // An empty detector always has its match particle turned off.
                symbolDetectors[i].UnMatchSymbol();
                continue;
            }

            if (symbolDetectors[i].CurrentSymbol.GetSymbolType() == currentMatchType)
            {
                symbolDetectors[i].CurrentSymbol.OnMatch();
                symbolDetectors[i].MatchSymbol();
                count++;
            }
            else
            {
                symbolDetectors[i].CurrentSymbol.OnSelect();
                symbolDetectors[i].UnMatchSymbol();
            }
        }

        // Empty detectors are never counted, so one empty slot blocks the solve. PuzzleSolved runs
        // on every update while the full match holds.
        if (count == symbolDetectors.Length)
        {
            PuzzleSolved();
            rightCombinationOn = true;
        }
        if (count != symbolDetectors.Length && rightCombinationOn)
        {
            rightCombinationOn = false;
            RemoveSolution();
        }
    }

    private void RemoveSolution()
    {
        OnRemoveSolution.Invoke();
    }

    public void PuzzleSolved()
    {
        Debug.Log("SOLVED THE PUZZLE, PROBABLY NOT ROBIN WHO DID IT");
        OnPuzzleSolved.Invoke();
    }
}
