/*
 * A horizontal selector that implements ISelectable. Items passed to AddItem are laid out one
 * anchor unit apart. SetIndex fires deselect/select animator triggers with a rotation direction,
 * can shrink and fade neighbouring items, and tweens tweenObjects so the selection moves into
 * view. Position tweens need item widths recorded in Start, so earlier requests are held by
 * pendingAnimation and replayed there. PreDisable stores each animator's state, and OnEnable
 * replays it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectableAnimatedItem : MonoBehaviour, ISelectable {

    [Header("Animator setup")]
    [SerializeField] private string onSelectTrigger = null;
    [SerializeField] private string onDeselectTrigger = null;

    [Header("Objects that use Tween")]
    [SerializeField] private List<GameObject> tweenObjects = null;

    [Header("Shoulde we use a Scale Animation?")]
    [SerializeField] private bool scaleAnimation;

    private int size;
    private int indexOffset;
    /// <summary>
    /// -1 means nothing is selected yet, so the first SetIndex fires no deselect trigger.
    /// </summary>
    private int currentIndex = -1;

    private PotaTween[] potaTweens;

    private List<Animator> animators = new List<Animator>();
    private List<AnimatorStateInfo> animatorsState = new List<AnimatorStateInfo>();
    private List<GameObject> selectionItems = new List<GameObject>();

    /// <summary>
    /// Per tween object: x holds its rect width, used as the step per index, and y holds its
    /// starting local y, which every tween keeps.
    /// </summary>
    private Vector2[] positionOffset;
    
    private bool positionInitialized = false;
    private bool pendingAnimation = false;

    private void Awake()
    {
        potaTweens = new PotaTween[tweenObjects.Count];
        positionOffset = new Vector2[tweenObjects.Count];
        for (int i = 0; i < tweenObjects.Count; ++i)
        {
            potaTweens[i] = PotaTween.Create(tweenObjects[i]);
        }
    }

    void Start () {
        //Backup of the initial offset
        for (int i = 0; i < tweenObjects.Count; i++)
        {
            // Widths are read in Start rather than Awake, after the object has been laid out.
            positionOffset[i] = new Vector2(tweenObjects[i].GetComponent<RectTransform>().rect.width, tweenObjects[i].GetComponent<RectTransform>().localPosition.y);
        }
        positionInitialized = true;
        if (pendingAnimation)
        {
            pendingAnimation = false;
            AnimateWithTween();
        }
        UpdateAnimatorsState();
    }

    /// <summary>
    /// Restores states saved by PreDisable. If the first animator still sits in its "Initial"
    /// state, every animator is put straight into its selected or deselected state instead.
    /// </summary>
    private void OnEnable()
    {
        LoadAnimatorStates();
        if (animators.Count > 0)
        {
            if (animators[0].GetCurrentAnimatorStateInfo(0).IsName("Initial"))
            {
                UpdateAnimatorsState();
            }
        }
    }

    public void PreDisable()
    {
        SaveAnimatorStates();
    }

    public void SetSize(int value)
    {
        size = value;
    }

    /// <summary>
    /// Returns false and changes nothing for an index outside 0..size-1, so size must be set first.
    /// The direction sign picks the rotation trigger for both items: moving from 2 to 1 gives -1,
    /// so both get "Clockwise". The first selection, from -1 to 0, gives "Counterclockwise".
    /// </summary>
    public bool SetIndex(int indexValue)
    {
        if (indexValue >= size || indexValue < 0)
        {
            return false;
        }

        int direction = indexValue - currentIndex;

        // animators is indexed like selectionItems, which holds only when every added item has an
        // Animator.
        if (currentIndex != indexValue && animators.Count > currentIndex && currentIndex >= 0)
        {
            animators[currentIndex].SetTrigger(onDeselectTrigger);
            animators[currentIndex].SetTrigger(direction > 0 ? "Counterclockwise" : "Clockwise");
        }
        
        currentIndex = indexValue;

        if (animators.Count > currentIndex && currentIndex >= 0)
        {
            animators[currentIndex].SetTrigger(onSelectTrigger);
            animators[currentIndex].SetTrigger(direction > 0 ? "Counterclockwise" : "Clockwise");
        }

        


        if (scaleAnimation)
        {
            // Scale and alpha fall by 0.3 per step from the selection. With index 4, items 3 and 5
            // go to 0.7, items 2 and 6 to 0.4, and items 1 and 7 to 0.1; AnimateScale skips
            // indexes that do not exist.
            for (int i = currentIndex - 3; i <= currentIndex + 3; i++)
            {
                AnimateScale(i, 1f - 0.3f * Mathf.Abs(i - currentIndex));
            }
        }
        AnimateWithTween();
        return true;
    }

    public void SetIndexOffset(int offset)
    {
        indexOffset = offset;
        AnimateWithTween();
    }

    /// <summary>
    /// Item n, plus offset, gets horizontal anchors from n+offset to n+1+offset and an x position
    /// of (n+offset) times its width. The third item added with offset 0 therefore anchors at 2..3.
    /// </summary>
    public void AddItem(GameObject newItem, int offset = 0)
    {
        newItem.GetComponent<RectTransform>().anchorMin = new Vector2 (selectionItems.Count + offset, newItem.GetComponent<RectTransform>().anchorMin.y);
        newItem.GetComponent<RectTransform>().anchorMax = new Vector2(selectionItems.Count + 1 + offset, newItem.GetComponent<RectTransform>().anchorMax.y);
        newItem.transform.localPosition = new Vector2(selectionItems.Count * newItem.GetComponent<RectTransform>().rect.width + offset * newItem.GetComponent<RectTransform>().rect.width, newItem.transform.localPosition.y);

        selectionItems.Add(newItem);

        if (newItem.GetComponent<Animator>() != null)
        {
            animators.Add(newItem.GetComponent<Animator>());
        }
    }
    
    /// <summary>
    /// Only LOCKED and UNLOCKED change the item; any other state is ignored.
    /// </summary>
    public void SetState(int index, Enum state)
    {
        if (EnumUtils.IsEquals( state, UnlockStatus.LOCKED ))
        {
            selectionItems[index].GetComponent<UITextReferences>().SetUnlockedItems(false);

        } else if (EnumUtils.IsEquals( state, UnlockStatus.UNLOCKED ))
        {
            selectionItems[index].GetComponent<UITextReferences>().SetUnlockedItems(true);
        }
    }

    private void SetUpAndPlayTween(PotaTween potaTween, Vector2 position)
    {   
        // Before Start has recorded the offsets, the request is only flagged, and Start replays
        // AnimateWithTween once.
        if (!positionInitialized)
        {
            pendingAnimation = true;
            return;
        }

        potaTween.Stop();
        potaTween.Clear();
        potaTween.UseUnscaledDeltaTime = true;
        potaTween.SetPosition(potaTween.transform.localPosition, position);
        potaTween.SetDuration(0.5f);
        potaTween.SetEaseEquation(Ease.Equation.Linear);
        potaTween.PersistOnDisable = true;
        potaTween.Play();
    }

    private void AnimateWithTween()
    {

        for (int i = 0; i < potaTweens.Length; i++)
        {
            // Target x is -(currentIndex + indexOffset) × width. Index 2 with offset 0 and width
            // 300 slides the object to x = -600.
            SetUpAndPlayTween(potaTweens[i], new Vector2(-(currentIndex + indexOffset) * positionOffset[i].x, positionOffset[i].y));
        }

    }

    private void AnimateScale(int index, float scale)
    {
        if (index < 0 || index >= selectionItems.Count)
        {
            return;
        }

        // A tween is set up on the item on every call and stopped and cleared first, so a new
        // selection restarts any scale fade still running.
        PotaTween potaTween = PotaTween.Create(selectionItems[index]);
        potaTween.Stop();
        potaTween.Clear();
        potaTween.SetScale(selectionItems[index].transform.localScale, Vector3.one * scale);
        potaTween.SetAlpha(potaTween.Alpha.Value, scale, "_Color");
        potaTween.SetDuration(0.5f);
        potaTween.SetEaseEquation(Ease.Equation.Linear);
        potaTween.Play();

    }

    private void UpdateAnimatorsState()
    {
        for (int i = 0; i < animators.Count; ++i)
        {
            if (i == currentIndex)
            {
                animators[i].Play(onSelectTrigger);
            }
            else
            {
                animators[i].Play(onDeselectTrigger);
            }
        }
    }
    public void SaveAnimatorStates()
    {
        animatorsState.Clear();
        for (int i = 0; i < animators.Count; ++i)
        {
            animatorsState.Add(animators[i].GetCurrentAnimatorStateInfo(0));
        }
    }
    /// <summary>
    /// Replays each saved state hash at its saved normalized time on layer 0. Nothing happens if
    /// SaveAnimatorStates has not been called.
    /// </summary>
    public void LoadAnimatorStates()
    {
        for (int i = 0; i < animatorsState.Count; ++i)
        {
            animators[i].Play(animatorsState[i].fullPathHash, 0, animatorsState[i].normalizedTime);
        }
    }
}
