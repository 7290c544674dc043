// Stand-in for UnityEngine.Behaviour, written so that the game's code runs here.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                Engine.Refresh(this);
            }
        }
    }
}
