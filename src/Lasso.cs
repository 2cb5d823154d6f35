/*
 * When a collider tagged WhompitStar enters, marks the Star on it or a parent as lasso-touched.
 */
using UnityEngine;

public class Lasso : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.CompareTag("WhompitStar"))
        {
            Star s = collider.GetComponentInParent<Star>();
            if (s)
            {
                s.LassoTouched = true;
            }
        }
    }
}
