/*
 * Moves a character's eyes based on stacked pieces seen by a child trigger. While a stacked,
 * undragged piece's height-check collider overlaps the trigger, it sets the parent character's eye
 * level to this trigger's level. When such a piece leaves, it lowers the level by one step.
 */
using UnityEngine;

public class TipTopCharacterEyeCheck : MonoBehaviour
{
    private TipTopCharacter _ParentCharacter = null;
    [SerializeField] TipTopCharacter.EyeLevel _EyeLevel = TipTopCharacter.EyeLevel.DOWN;

    private void Awake()
    {
        _ParentCharacter = GetComponentInParent<TipTopCharacter>();
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("TipTopHeightCheckCollider"))
        {
            TipTop otherTipTop = other.GetComponentInParent<TipTop>();

            if(otherTipTop != null)
            {
                if(otherTipTop.IsStacked && !otherTipTop.IsDragging)
                {
                    _ParentCharacter.ChangeEyeLevel(_EyeLevel);
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("TipTopHeightCheckCollider"))
        {
            TipTop otherTipTop = other.GetComponentInParent<TipTop>();

            if (otherTipTop != null)
            {
                if (otherTipTop.IsStacked && !otherTipTop.IsDragging)
                {
                    // UP (2) drops to MID (1); DOWN (0) is clamped at 0 and stays DOWN.
                    int level = Mathf.Max(0, (int)_EyeLevel - 1);

                    _ParentCharacter.ChangeEyeLevel((TipTopCharacter.EyeLevel)level);
                }
            }
        }
    }
}
