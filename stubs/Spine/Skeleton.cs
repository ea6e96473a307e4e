// Stand-in for Spine's Skeleton, Bone and Slot (runtime API, own code; bones and slots made on demand from blank data).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        public float a = 1f;

        private readonly List<Bone> bones = new List<Bone>();

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            Slots = new List<Slot>();
            foreach (var boneData in data.bones)
            {
                bones.Add(new Bone(boneData));
            }
            foreach (var slotData in data.slots)
            {
                Slots.Add(new Slot(slotData));
            }
        }

        public SkeletonData Data { get; }

        public List<Slot> Slots { get; }

        /// <summary>
        /// An unknown name adds a new bone here, where Spine's FindBone returns null; FindSlot
        /// below does the same for slots.
        /// </summary>
        public Bone FindBone(string boneName)
        {
            var bone = bones.Find(x => x.Data.Name == boneName);
            if (bone == null)
            {
                bone = new Bone(Data.FindBone(boneName));
                bones.Add(bone);
            }
            return bone;
        }

        public Slot FindSlot(string slotName)
        {
            var slot = Slots.Find(x => x.Data.Name == slotName);
            if (slot == null)
            {
                slot = new Slot(Data.FindSlot(slotName));
                Slots.Add(slot);
            }
            return slot;
        }

        /// <summary>
        /// Any name makes a new attachment in this stub; Spine looks it up in the skins and throws
        /// when the slot or attachment is not found.
        /// </summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            FindSlot(slotName).Attachment = attachmentName == null ? null : new Attachment(attachmentName);
        }

        public void SetToSetupPose()
        {
            foreach (var bone in bones)
            {
                bone.SetToSetupPose();
            }
            foreach (var slot in Slots)
            {
                slot.SetToSetupPose();
            }
        }

        public void UpdateWorldTransform()
        {
            foreach (var bone in bones)
            {
                bone.Update();
            }
        }
    }

    public class Bone : IUpdatable
    {
        internal Bone(BoneData data)
        {
            Data = data;
            SetToSetupPose();
            Update();
        }

        public BoneData Data { get; }

        public float X { get; set; }

        public float Y { get; set; }

        public float ScaleX { get; set; }

        public float ScaleY { get; set; }

        public float WorldX { get; private set; }

        public float WorldY { get; private set; }

        // Blank data: every bone sits at the origin in its setup pose.
        internal void SetToSetupPose()
        {
            X = 0f;
            Y = 0f;
            ScaleX = 1f;
            ScaleY = 1f;
        }

        // Blank data has no bone hierarchy, so each bone hangs off the skeleton origin and world equals local.
        public void Update()
        {
            WorldX = X;
            WorldY = Y;
        }
    }

    public class Slot
    {
        internal float r = 1f, g = 1f, b = 1f, a = 1f;

        internal Slot(SlotData data)
        {
            Data = data;
        }

        public SlotData Data { get; }

        /// <summary>
        /// Read-only here, unlike Spine's Slot.A, which can be set; SetColor writes the field.
        /// </summary>
        public float A
        {
            get { return a; }
        }

        public Attachment Attachment { get; set; }

        // Blank data: the setup pose is white with no attachment.
        internal void SetToSetupPose()
        {
            r = g = b = a = 1f;
            Attachment = null;
        }
    }
}
