// Stand-in for the game's RoR2 assembly: the current run and stage, chest highlights and multishops.
using UnityEngine;

namespace RoR2
{
    public class Run : MonoBehaviour
    {
        public static Run instance;

        private void Awake()
        {
            instance = this;
        }
    }

    public class Stage : MonoBehaviour
    {
        public static Stage instance;

        private void Awake()
        {
            instance = this;
        }
    }

    public class Highlight : MonoBehaviour
    {
        public bool isOn;
    }

    public class MultiShopController : MonoBehaviour
    {
    }
}
