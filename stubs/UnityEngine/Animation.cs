// Engine stand-in (not Unity): Animator with parameters kept by name and a current state that the host or a
// test sets (stateName, stateTag). No state machine runs; triggers stay set and GetBool answers them.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string m_Name, m_Tag;
        internal AnimatorStateInfo(string name, string tag) { m_Name = name ?? ""; m_Tag = tag ?? ""; }
        // A name matches the full path ("Base.Idle") or its last part ("Idle").
        public bool IsName(string name) => name != null && (name == m_Name || m_Name.EndsWith("." + name));
        public bool IsTag(string tag) => tag == m_Tag;
        public int nameHash => Animator.StringToHash(m_Name);
    }

    public sealed class Animator : Behaviour
    {
        Dictionary<string, object> m_Params = new Dictionary<string, object>();
        int m_ParamsOwner;
        // A clone gets its own copy of the parameters on first use.
        Dictionary<string, object> Params
        {
            get
            {
                if (m_ParamsOwner != GetInstanceID()) { m_Params = new Dictionary<string, object>(m_Params ?? new Dictionary<string, object>()); m_ParamsOwner = GetInstanceID(); }
                return m_Params;
            }
        }
        T Get<T>(string name) => Params.TryGetValue(name, out object v) && v is T t ? t : default;

        public float speed { get; set; } = 1;
        // Not Unity API: the current state of layer 0, full path as the controller names it (e.g. "Base.Idle"), and its tag.
        public string stateName { get; set; } = "";
        public string stateTag { get; set; } = "";

        public void SetBool(string name, bool value) => Params[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetTrigger(string name) => Params[name] = true;
        public void SetInteger(string name, int value) => Params[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetFloat(string name, float value) => Params[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateName, stateTag);

        // CRC-32 of the UTF-8 name, as Unity hashes state and parameter names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }
    }
}
