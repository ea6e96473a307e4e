// Stand-in for Spine's SkeletonData, Animation, BoneData, SlotData, Attachment and AtlasPage (runtime API, own code; blank data).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        // There are no real skeleton files: every animation asked for exists and lasts this long.
        public static float DefaultDuration = 0.5f;

        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        internal readonly List<BoneData> bones = new List<BoneData>();
        internal readonly List<SlotData> slots = new List<SlotData>();

        /// <summary>
        /// Spine returns null for an unknown animation name.
        /// </summary>
        public Animation FindAnimation(string animationName)
        {
            if (animationName == null)
            {
                throw new ArgumentNullException(nameof(animationName));
            }
            Animation animation;
            if (!animations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, DefaultDuration);
                animations.Add(animationName, animation);
            }
            return animation;
        }

        /// <summary>
        /// An unknown name adds new bone data here, where Spine's FindBone returns null; FindSlot
        /// below does the same.
        /// </summary>
        public BoneData FindBone(string boneName)
        {
            if (boneName == null)
            {
                throw new ArgumentNullException(nameof(boneName));
            }
            var data = bones.Find(x => x.Name == boneName);
            if (data == null)
            {
                data = new BoneData(boneName);
                bones.Add(data);
            }
            return data;
        }

        public SlotData FindSlot(string slotName)
        {
            if (slotName == null)
            {
                throw new ArgumentNullException(nameof(slotName));
            }
            var data = slots.Find(x => x.Name == slotName);
            if (data == null)
            {
                data = new SlotData(slotName);
                slots.Add(data);
            }
            return data;
        }
    }

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Duration = duration;
        }

        public string Name { get; }

        public float Duration { get; }
    }

    public class BoneData
    {
        internal BoneData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class SlotData
    {
        internal SlotData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }
    }

    /// <summary>
    /// Empty in this stub; Spine's AtlasPage holds the page's name, size and texture.
    /// </summary>
    public class AtlasPage
    {
    }
}
