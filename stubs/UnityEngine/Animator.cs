// Stand-in for UnityEngine's Animator and its controller (engine API, own code): parameters, states, transitions, state behaviours.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorConditionMode
    {
        If,
        IfNot,
        Greater,
        Less,
        Equals,
        NotEqual
    }

    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;

        public AnimatorCondition(AnimatorConditionMode mode, string parameter, float threshold = 0f)
        {
            this.mode = mode;
            this.parameter = parameter;
            this.threshold = threshold;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            internal string name;
            internal float length;
            internal bool loop;
            internal StateMachineBehaviour[] behaviours;
        }

        internal class Transition
        {
            internal string from;
            internal string to;
            internal bool hasExitTime;
            internal AnimatorCondition[] conditions;
        }

        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();

        public string defaultState { get; set; }

        public RuntimeAnimatorController AddState(string name, float length, bool loop, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = name, length = length, loop = loop, behaviours = behaviours ?? new StateMachineBehaviour[0] });
            if (defaultState == null)
            {
                defaultState = name;
            }
            return this;
        }

        public RuntimeAnimatorController AddTransition(string from, string to, bool hasExitTime, params AnimatorCondition[] conditions)
        {
            transitions.Add(new Transition { from = from, to = to, hasExitTime = hasExitTime, conditions = conditions ?? new AnimatorCondition[0] });
            return this;
        }

        internal State Find(string name)
        {
            if (name != null && name.StartsWith("Base Layer."))
            {
                name = name.Substring("Base Layer.".Length);
            }
            return states.Find(s => s.name == name);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal float lengthValue;
        internal float time;

        public float normalizedTime
        {
            get { return lengthValue > 0f ? time / lengthValue : 1f; }
        }

        public float length
        {
            get { return lengthValue; }
        }

        public bool IsName(string stateName)
        {
            return stateName == name || stateName == "Base Layer." + name;
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController controller;
        [NonSerialized] float speedValue = 1f;
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> copies = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
        [NonSerialized] RuntimeAnimatorController.State current;
        [NonSerialized] RuntimeAnimatorController.State pending;
        [NonSerialized] float stateTime;
        [NonSerialized] float pendingTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                copies.Clear();
                current = pending = null;
                if (running)
                {
                    EnterDefault();
                }
            }
        }

        public float speed
        {
            get { return speedValue; }
            set { speedValue = value; }
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out var v) && v;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        public int GetInteger(string name)
        {
            return ints.TryGetValue(name, out var v) ? v : 0;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        /// <summary>
        /// Always false, because this stub switches states instantly; Unity's Animator returns true
        /// while a transition blends two states.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        /// <summary>
        /// The layer argument is ignored, and the state is found by name alone; Unity's Animator
        /// looks the state up on the given layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var state = controller == null ? null : controller.Find(stateName);
            if (state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
                return;
            }
            pending = state;
            pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * state.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return Info(current);
        }

        AnimatorStateInfo Info(RuntimeAnimatorController.State state)
        {
            return state == null ? new AnimatorStateInfo()
                : new AnimatorStateInfo { name = state.name, lengthValue = state.length, time = stateTime };
        }

        internal override void EngineEnable()
        {
            EnterDefault();
        }

        internal override void EngineDisable()
        {
            current = pending = null;
            bools.Clear();
            ints.Clear();
            triggers.Clear();
        }

        void EnterDefault()
        {
            current = null;
            pending = controller == null ? null : controller.Find(controller.defaultState);
            pendingTime = 0f;
        }

        StateMachineBehaviour[] Behaviours(RuntimeAnimatorController.State state)
        {
            if (!copies.TryGetValue(state, out var list))
            {
                list = copies[state] = state.behaviours.Where(b => b != null).Select(b => Instantiate(b)).ToArray();
            }
            return list;
        }

        void Send(RuntimeAnimatorController.State state, int kind)
        {
            foreach (var b in Behaviours(state))
            {
                if (current != state || !running)
                {
                    return;
                }
                var info = Info(state);
                if (kind == 0)
                {
                    b.OnStateEnter(this, info, 0);
                }
                else if (kind == 1)
                {
                    b.OnStateUpdate(this, info, 0);
                }
                else
                {
                    b.OnStateExit(this, info, 0);
                }
            }
        }

        void Change(RuntimeAnimatorController.State next, float time)
        {
            var old = current;
            if (old != null)
            {
                Send(old, 2);
            }
            if (current != old || !running)
            {
                return;
            }
            current = next;
            stateTime = time;
            Send(next, 0);
        }

        bool Met(AnimatorCondition c)
        {
            // Numeric conditions read only integer parameters, because this stub keeps no float
            // parameters; Unity's Animator also compares floats with Greater and Less.
            float value = GetInteger(c.parameter);
            switch (c.mode)
            {
                case AnimatorConditionMode.If:
                    return GetBool(c.parameter) || triggers.Contains(c.parameter);
                case AnimatorConditionMode.IfNot:
                    return !GetBool(c.parameter);
                case AnimatorConditionMode.Greater:
                    return value > c.threshold;
                case AnimatorConditionMode.Less:
                    return value < c.threshold;
                case AnimatorConditionMode.Equals:
                    return value == c.threshold;
                default:
                    return value != c.threshold;
            }
        }

        internal void Advance(float deltaTime)
        {
            if (controller == null)
            {
                return;
            }
            if (pending != null)
            {
                var next = pending;
                pending = null;
                Change(next, pendingTime);
                return;
            }
            if (current == null)
            {
                return;
            }
            stateTime += deltaTime * speedValue;
            var normalized = Info(current).normalizedTime;
            foreach (var t in controller.transitions)
            {
                // Exit time is fixed at a normalized time of 1 here, and the switch takes no time;
                // in Unity each transition sets its own exit time and blend duration.
                if ((t.from == null ? t.to != current.name : t.from == current.name)
                    && (!t.hasExitTime || normalized >= 1f) && (t.hasExitTime || t.conditions.Length > 0)
                    && t.conditions.All(Met))
                {
                    foreach (var c in t.conditions)
                    {
                        triggers.Remove(c.parameter);
                    }
                    var next = controller.Find(t.to);
                    if (next != null)
                    {
                        Change(next, 0f);
                        return;
                    }
                }
            }
            Send(current, 1);
        }
    }
}
