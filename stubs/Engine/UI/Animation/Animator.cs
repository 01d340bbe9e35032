// Stand-in for the game engine's Animator and AnimatorStateInfo: keeps the
// parameters and state the code sets. There are no clips or transitions: the stand-in's controller has
// one state per trigger, so SetTrigger("walk") enters state "walk" at once (and Play enters the named
// state). Every trigger fired is recorded in TriggerLog for tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_ShortNameHash;
        internal float m_NormalizedTime;
        internal float m_Speed;

        public int fullPathHash
        {
            get { return Animator.StringToHash("Base Layer." + Animator.NameOf(m_ShortNameHash)); }
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public float speed
        {
            get { return m_Speed; }
        }

        /// <summary>
        /// This is always 1 second here, whereas the engine gives the length of the current state's
        /// clip.
        /// </summary>
        public float length
        {
            get { return 1f; }
        }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_ShortNameHash || hash == fullPathHash;
        }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        [System.NonSerialized] State m_State;

        public float speed { get; set; } = 1f;

        // Stand-in specific: every trigger set, in order (for tests).
        public List<string> TriggerLog
        {
            get { return S.Triggers; }
        }

        // The engine's hash of a name (CRC-32 of its UTF-8 bytes).
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            int hash = (int)~crc;
            lock (s_Names)
            {
                s_Names[hash] = name ?? string.Empty;
            }
            return hash;
        }

        internal static string NameOf(int hash)
        {
            lock (s_Names)
            {
                return s_Names.TryGetValue(hash, out string name) ? name : "#" + hash;
            }
        }

        State S
        {
            get { return Owned.Get(this, ref m_State, old => new State()); }
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            S.Triggers.Add(NameOf(id));
            Enter(id, 0f);
        }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id) { return S.Bools.TryGetValue(id, out bool v) && v; }

        public void SetFloat(string name, float value) { S.Floats[StringToHash(name)] = value; }

        public void SetFloat(int id, float value) { S.Floats[id] = value; }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

        public float GetFloat(int id) { return S.Floats.TryGetValue(id, out float v) ? v : 0f; }

        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }

        public int GetInteger(int id) { return S.Ints.TryGetValue(id, out int v) ? v : 0; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>
        /// The layer argument is ignored here, and any hash becomes the current state with no check
        /// that such a state exists, whereas the engine warns when it cannot find the state.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo
            {
                m_ShortNameHash = S.StateHash,
                m_NormalizedTime = S.NormalizedTime,
                m_Speed = speed
            };
        }

        void Enter(int hash, float normalizedTime)
        {
            S.StateHash = hash;
            S.NormalizedTime = normalizedTime;
        }

        // Runtime state of one animator (a clone starts afresh, as in the engine).
        sealed class State
        {
            public readonly List<string> Triggers = new List<string>();
            public readonly Dictionary<int, bool> Bools = new Dictionary<int, bool>();
            public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
            public int StateHash = StringToHash(string.Empty);
            public float NormalizedTime;
        }
    }
}
