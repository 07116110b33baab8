using UnityEngine;

namespace EduUtils.Interface
{
    /// <summary>
    /// Base of every game. A game ends by calling die with its result: 1 won, 0 lost.
    /// </summary>
    public class MainGameScript : MonoBehaviour
    {
        private int result = -1;

        /// <summary>
        /// The result given to die, or -1 while the game is still running.
        /// </summary>
        public int Result
        {
            get { return result; }
        }

        protected void die(int result)
        {
            this.result = result;
            Debug.Log("result: " + result);
        }
    }

    /// <summary>
    /// Shows the lives left: each child object is one life icon.
    /// </summary>
    public class LifeHUD : MonoBehaviour
    {
        /// <summary>
        /// Hides the last life icon still shown and returns the lives left (never below 0).
        /// </summary>
        public int decreaseLifes()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                GameObject life = transform.GetChild(i).gameObject;
                if (life.activeSelf)
                {
                    life.SetActive(false);
                    break;
                }
            }
            return countLifes();
        }

        private int countLifes()
        {
            int lifes = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    lifes++;
                }
            }
            return lifes;
        }
    }
}
