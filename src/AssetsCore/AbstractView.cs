using UnityEngine;

namespace AssetsCore
{
    /// <summary>
    /// Base of the views shown over a scene, such as RateUs.
    /// </summary>
    public abstract class AbstractView : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Hides the view's object, which runs OnDisable.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
