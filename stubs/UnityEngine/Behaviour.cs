// Stand-in for the engine's Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool on = true;

        // A script switched on or off in an active object gets OnEnable or OnDisable.
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                var m = this as MonoBehaviour;
                if (m != null && go.activeInHierarchy)
                {
                    if (value)
                    {
                        m.Wake();
                    }
                    else
                    {
                        m.Call("OnDisable");
                    }
                }
            }
        }
    }
}
