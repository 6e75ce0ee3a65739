/*
 * The project's twin of the engine's ToggleGroup for UToggle: of the registered toggles at most
 * one is on, and unless allowSwitchOff is set the last one on cannot be switched off.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class UToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff = false;

        private List<UToggle> m_Toggles = new List<UToggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        public void RegisterToggle(UToggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(UToggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>
        /// Switches every other registered toggle off.
        /// </summary>
        public void NotifyToggleOn(UToggle toggle)
        {
            for (int i = 0; i < m_Toggles.Count; i++)
            {
                if (m_Toggles[i] != toggle)
                    m_Toggles[i].isOn = false;
            }
        }

        public bool AnyTogglesOn()
        {
            for (int i = 0; i < m_Toggles.Count; i++)
            {
                if (m_Toggles[i].isOn)
                    return true;
            }
            return false;
        }
    }
}
