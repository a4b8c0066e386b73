/*
 * Builds an Animation Rigging IK setup on an avatar at runtime so that its head and hands follow
 * tracked head and controller transforms. Awake creates bare IK GameObjects. The public
 * Create_IK_Points coroutine then waits for SystemDetection to report the avatar ready, places
 * those objects and parents them under the avatar, and calls Assign_IK_Components. That method
 * adds the rig, the head and hand constraints and an IKTargetFollowVRRig with per-platform
 * offsets, then builds the rig and sets IK_Created. From then on FixedUpdate keeps the head
 * constraint and hand weights in step with the inspector fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.XR;

namespace NexusCharacterSystem
{
    /// <summary>
    /// Awake must run before Create_IK_Points, because that coroutine positions and parents the
    /// transforms Awake creates.
    /// </summary>
    public class CharController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake with no check, so when several instances exist this refers to the one that
        /// woke last.
        /// </summary>
        public static CharController instance;

        private GameObject Avatar;


        /// <summary>
        /// Root of the IK objects. It is parented to the avatar and given the Rig component, so
        /// every constraint placed under it belongs to one rig layer.
        /// </summary>
        private Transform IK_Body;
        private Transform Head;
        private Transform Head_target;

        /// <summary>
        /// Each holder gets one constraint component. Its first child is the target and its second
        /// is the hint, an order that UpperBody and LowerBody read through GetChild.
        /// </summary>
        private Transform RightHand;
        private Transform LeftHand;
        private Transform RightFoot;
        private Transform LeftFoot;

        private Transform RightHand_target;
        private Transform RightHand_hint;

        private Transform LeftHand_target;
        private Transform LeftHand_hint;

        private Transform RightFoot_target;
        private Transform RightFoot_hint;

        private Transform LeftFoot_target;
        private Transform LeftFoot_hint;



        // AVATAR
        [Range(0.1f, 0.3f)]
        public float Head_Weight = 0.1f;
        /// <summary>
        /// Range only limits the Inspector slider. The code copies these values straight into
        /// constraint weights, so values set from script are not clamped.
        /// </summary>
        [Range(0.1f, 1f)]
        public float Right_Hand_Weight = 0.1f;
        [Range(0.1f, 1f)]
        public float Left_Hand_Weight = 0.1f;
        /// <summary>
        /// Read from ControllerReferences once the avatar is ready. They become the vrTarget of the
        /// head and the hands.
        /// </summary>
        private Transform Camera_controller;
        private Transform Right_controller;
        private Transform Left_controller;


        /// <summary>
        /// Keeps FixedUpdate idle until the rig is built, since before that Avatar is unset and the
        /// constraint components do not exist.
        /// </summary>
        private bool IK_Created = false;


        [Header("Height After Teleport")]
        public float CameraOffset = 1.6f;


        /// <summary>
        /// Every IK object starts at the scene root with an identity pose, so its world and local
        /// positions match until Create_IK_Points parents it.
        /// </summary>
        private void Awake()
        {
            instance = this;
            IK_Body = new GameObject("IK Body").transform;
            Head = new GameObject("Head").transform;
            Head_target = new GameObject("Head_target").transform;

            RightHand = new GameObject("RightHand").transform;
            LeftHand = new GameObject("LeftHand").transform;
            RightFoot = new GameObject("RightFoot").transform;
            LeftFoot = new GameObject("LeftFoot").transform;

            RightHand_target = new GameObject("RightHand_target").transform;
            RightHand_hint = new GameObject("RightHand_hint").transform;

            LeftHand_target = new GameObject("LeftHand_target").transform;
            LeftHand_hint = new GameObject("LeftHand_hint").transform;

            RightFoot_target = new GameObject("RightFoot_target").transform;
            RightFoot_hint = new GameObject("RightFoot_hint").transform;

            LeftFoot_target = new GameObject("LeftFoot_target").transform;
            LeftFoot_hint = new GameObject("LeftFoot_hint").transform;

        }

        /// <summary>
        /// WaitUntil checks is_avatar_ready once per frame and resumes only when it is true, so
        /// Avatar and the controller references are read after they have been set.
        /// </summary>
        public IEnumerator Create_IK_Points()
        {
            yield return new WaitUntil(() => SystemDetection.Instance.is_avatar_ready);
            Avatar = SystemDetection.Instance.Avatar;
            Camera_controller = ControllerReferences.ik_Head;
            Right_controller = ControllerReferences.ik_Right;
            Left_controller = ControllerReferences.ik_Left;



            // CREATE IK POINTS
            RightFoot_hint.transform.position = new Vector3(0f, 0.35f, 1.75f);
            LeftFoot_hint.transform.position = new Vector3(0f, 0.35f, 1.75f);
            // Hand hints mirror in x (0.5 and -0.5), so each arm's mid joint bends toward its own
            // side. The hand targets likewise sit 0.25 to either side.
            RightHand_hint.transform.position = new Vector3(0.5f, -0.5f, -0.5f);
            LeftHand_hint.transform.position = new Vector3(-0.5f, -0.5f, -0.5f);
            RightHand_target.transform.position = new Vector3(0.25f, -0.15f, 0);
            LeftHand_target.transform.position = new Vector3(-0.25f, -0.15f, 0);
            // Set before parenting; SetParent(parent, false) keeps these positions and angles as
            // local ones, so they stand relative to the avatar wherever it is.
            RightHand_target.transform.localEulerAngles = new Vector3(180, 90, 0);
            LeftHand_target.transform.localEulerAngles = new Vector3(180, -90, 0);
            RightFoot_target.transform.position = new Vector3(0.1f, 0f, 0);
            LeftFoot_target.transform.position = new Vector3(-0.1f, 0f, 0);



            // AVATAR PARENTING
            IK_Body.transform.SetParent(Avatar.transform, false);
            // Head_target is a child of Head, and FixedUpdate moves Head onto the avatar's head
            // bone each step, so the head target is carried along with it.
            Head.transform.SetParent(IK_Body.transform, false);
            Head_target.transform.SetParent(Head.transform, false);

            RightHand.transform.SetParent(IK_Body.transform, false);
            LeftHand.transform.SetParent(IK_Body.transform, false);
            RightFoot.transform.SetParent(IK_Body.transform, false);
            LeftFoot.transform.SetParent(IK_Body.transform, false);
            Head.transform.SetParent(IK_Body.transform, false);

            // Each target must be parented before its hint. UpperBody and LowerBody take
            // GetChild(0) as the target and GetChild(1) as the hint, so swapping these lines would
            // swap their roles.
            RightHand_target.transform.SetParent(RightHand.transform, false);
            RightHand_hint.transform.SetParent(RightHand.transform, false);
            LeftHand_target.transform.SetParent(LeftHand.transform, false);
            LeftHand_hint.transform.SetParent(LeftHand.transform, false);

            RightFoot_target.transform.SetParent(RightFoot.transform, false);
            RightFoot_hint.transform.SetParent(RightFoot.transform, false);
            LeftFoot_target.transform.SetParent(LeftFoot.transform, false);
            LeftFoot_hint.transform.SetParent(LeftFoot.transform, false);

            // Called synchronously at the end of the coroutine, so the rig is built in the same
            // frame the avatar is found ready.
            Assign_IK_Components();
        }

        #region IK Component Assigning Area
        /// <summary>
        /// Adds RigBuilder to the avatar and Rig to IK_Body, creates the constraints, wires
        /// IKTargetFollowVRRig and builds the rig. Constraint data is filled in before Build so the
        /// built rig is bound to the avatar's bones.
        /// </summary>
        void Assign_IK_Components()
        {
            Avatar.AddComponent<RigBuilder>();
            IK_Body.gameObject.AddComponent<Rig>();

            // UPPER BODY IK
            UpperBody();

            // SCRIPT FOR AVATAR RIG CONTROLLER
            Avatar.AddComponent<IKTargetFollowVRRig>();

            // CREATE HEAD AND HANDS
            IKTargetFollowVRRig rig = Avatar.GetComponent<IKTargetFollowVRRig>();

            // CALIBRATION AREA

            rig.head.ikTarget = Head_target.transform;
            rig.rightHand.ikTarget = RightHand_target.transform;
            rig.leftHand.ikTarget = LeftHand_target.transform;



            // The ikTarget fields point at the created target objects and the vrTarget fields at
            // the tracked devices. The offsets below are handed to that component.
            rig.head.vrTarget = Camera_controller.transform;
            rig.rightHand.vrTarget = Right_controller.transform;
            rig.leftHand.vrTarget = Left_controller.transform;

            // Offsets differ by platform. For example, the right-hand position offset is (-0.02,
            // -0.05, -0.18) on an XR device and (-0.28, -0.05, -0.08) otherwise. Only the XR
            // branch also moves the camera's parent.
            if (SystemDetection.Instance.platformType == SystemDetection.PlatformType.XR_Device)
            {
                rig.headBodyPositionOffset = new Vector3(0, -1.55f, 0);

                rig.head.trackingPositionOffset = new Vector3(0, -0.15f, 0);

                rig.rightHand.trackingPositionOffset = new Vector3(-0.02f, -0.05f, -0.18f);
                rig.rightHand.trackingRotationOffset = new Vector3(170, 100, 115);
                rig.leftHand.trackingPositionOffset = new Vector3(-0.02f, -0.05f, -0.18f);
                rig.leftHand.trackingRotationOffset = new Vector3(-170, -100, -115);

                // This moves the parent of the camera transform, not the camera itself, so the
                // tracked head pose stays relative to it; the height is taken above the rig.
                Camera_controller.transform.parent.transform.localPosition = new Vector3(0, 0.6f, 0);
            }
            else
            {
                rig.headBodyPositionOffset = new Vector3(0, -1.55f, -0.1f);

                rig.head.trackingPositionOffset = new Vector3(0, -0.2f, -0.05f);

                rig.rightHand.trackingPositionOffset = new Vector3(-0.28f, -0.05f, -0.08f);
                rig.rightHand.trackingRotationOffset = new Vector3(165, 80, 40);
                rig.leftHand.trackingPositionOffset = new Vector3(0.28f, -0.05f, -0.08f);
                rig.leftHand.trackingRotationOffset = new Vector3(165, -80, -40);
            }



            // SETUP BUILD
            Avatar.GetComponent<RigBuilder>().layers.Add(new RigLayer(IK_Body.GetComponent<Rig>(), true));
            // The layer is added before Build so the built graph includes IK_Body's Rig.
            // IK_Created is set only afterwards, so FixedUpdate never reaches the constraints
            // before they exist.
            Avatar.GetComponent<RigBuilder>().Build();
            IK_Created = true;
        }

        /// <summary>
        /// The head gets a MultiParentConstraint driven by Head_target. Each hand gets a
        /// TwoBoneIKConstraint whose bone chain is found by walking up from the hand bone.
        /// </summary>
        void UpperBody()
        {
            Head.gameObject.AddComponent<MultiParentConstraint>();
            // FindChildByName matches by substring, so the first bone in search order whose name
            // contains "Head" is used. If none matches it returns null and this line throws.
            Head.transform.position = FindChildByName(Avatar.transform, "Head").transform.position;
            Head.GetComponent<MultiParentConstraint>().data.constrainedObject = FindChildByName(Avatar.transform, "Head");
            MultiParentConstraint constraint = Head.GetComponent<MultiParentConstraint>();
            // A one-entry source array holding Head_target with weight Head_Weight, which is 0.1
            // by default.
            var sourceObjects = new WeightedTransformArray(1);
            sourceObjects[0] = new WeightedTransform(Head_target.transform, Head_Weight);
            constraint.data.sourceObjects = sourceObjects;
            // All six axes are constrained: position and rotation on X, Y and Z.
            Head.GetComponent<MultiParentConstraint>().data.constrainedPositionXAxis = true;
            Head.GetComponent<MultiParentConstraint>().data.constrainedPositionYAxis = true;
            Head.GetComponent<MultiParentConstraint>().data.constrainedPositionZAxis = true;

            Head.GetComponent<MultiParentConstraint>().data.constrainedRotationXAxis = true;
            Head.GetComponent<MultiParentConstraint>().data.constrainedRotationYAxis = true;
            Head.GetComponent<MultiParentConstraint>().data.constrainedRotationZAxis = true;


            // RIGHT HAND
            RightHand.gameObject.AddComponent<TwoBoneIKConstraint>();
            RightHand.GetComponent<TwoBoneIKConstraint>().data.tip = FindChildByName(Avatar.transform, "RightHand");
            // Mid and root are the tip's parent and grandparent, so the matched hand bone must
            // have at least two ancestors or the next line throws.
            RightHand.GetComponent<TwoBoneIKConstraint>().data.mid = RightHand.GetComponent<TwoBoneIKConstraint>().data.tip.parent;
            RightHand.GetComponent<TwoBoneIKConstraint>().data.root = RightHand.GetComponent<TwoBoneIKConstraint>().data.mid.parent;

            RightHand.GetComponent<TwoBoneIKConstraint>().data.target = RightHand.transform.GetChild(0);
            RightHand.GetComponent<TwoBoneIKConstraint>().data.hint = RightHand.transform.GetChild(1);

            RightHand.GetComponent<TwoBoneIKConstraint>().data.targetPositionWeight = Right_Hand_Weight;
            RightHand.GetComponent<TwoBoneIKConstraint>().data.targetRotationWeight = Right_Hand_Weight;
            // Hint weight stays fixed at 1 while the target weights follow Right_Hand_Weight (0.1
            // by default), so the bend direction is fully applied even when the target's pull is
            // weak.
            RightHand.GetComponent<TwoBoneIKConstraint>().data.hintWeight = 1f;


            // LEFT HAND
            LeftHand.gameObject.AddComponent<TwoBoneIKConstraint>();
            LeftHand.GetComponent<TwoBoneIKConstraint>().data.tip = FindChildByName(Avatar.transform, "LeftHand");
            LeftHand.GetComponent<TwoBoneIKConstraint>().data.mid = LeftHand.GetComponent<TwoBoneIKConstraint>().data.tip.parent;
            LeftHand.GetComponent<TwoBoneIKConstraint>().data.root = LeftHand.GetComponent<TwoBoneIKConstraint>().data.mid.parent;

            LeftHand.GetComponent<TwoBoneIKConstraint>().data.target = LeftHand.transform.GetChild(0);
            LeftHand.GetComponent<TwoBoneIKConstraint>().data.hint = LeftHand.transform.GetChild(1);

            LeftHand.GetComponent<TwoBoneIKConstraint>().data.targetPositionWeight = Left_Hand_Weight;
            LeftHand.GetComponent<TwoBoneIKConstraint>().data.targetRotationWeight = Left_Hand_Weight;
            LeftHand.GetComponent<TwoBoneIKConstraint>().data.hintWeight = 1f;
        }

        /// <summary>
        /// Sets up foot IK the same way as the hands, plus an IKFootSolver on each foot target.
        /// </summary>
        void LowerBody()
        {
            // RIGHT FOOT IK
            RightFoot.gameObject.AddComponent<TwoBoneIKConstraint>();

            // LEFT FOOT IK
            LeftFoot.gameObject.AddComponent<TwoBoneIKConstraint>();


            // RIGHT FOOT SCRIPT
            RightFoot_target.gameObject.AddComponent<IKFootSolver>();
            // Both solvers are added before any field is set, because each solver's otherFoot must
            // reference the other foot's component, which has to exist already.
            LeftFoot_target.gameObject.AddComponent<IKFootSolver>();
            RightFoot_target.GetComponent<IKFootSolver>().body = IK_Body;
            // The solver's terrainLayer is the Default layer's mask.
            RightFoot_target.GetComponent<IKFootSolver>().terrainLayer = LayerMask.GetMask("Default");
            RightFoot_target.GetComponent<IKFootSolver>().otherFoot = LeftFoot_target.GetComponent<IKFootSolver>();
            RightFoot_target.GetComponent<IKFootSolver>().footRotOffset = new Vector3(-112, 190, 0);


            // LEFT FOOT SCRIPT
            LeftFoot_target.GetComponent<IKFootSolver>().body = IK_Body;
            LeftFoot_target.GetComponent<IKFootSolver>().terrainLayer = LayerMask.GetMask("Default");
            LeftFoot_target.GetComponent<IKFootSolver>().otherFoot = RightFoot_target.GetComponent<IKFootSolver>();
            LeftFoot_target.GetComponent<IKFootSolver>().footRotOffset = new Vector3(-112, 170, 0);


            // RIGHT FOOT PARAMETERS
            RightFoot.GetComponent<TwoBoneIKConstraint>().data.tip = FindChildByName(Avatar.transform, "RightFoot");
            RightFoot.GetComponent<TwoBoneIKConstraint>().data.mid = RightFoot.GetComponent<TwoBoneIKConstraint>().data.tip.parent;
            RightFoot.GetComponent<TwoBoneIKConstraint>().data.root = RightFoot.GetComponent<TwoBoneIKConstraint>().data.mid.parent;

            RightFoot.GetComponent<TwoBoneIKConstraint>().data.target = RightFoot.transform.GetChild(0);
            RightFoot.GetComponent<TwoBoneIKConstraint>().data.hint = RightFoot.transform.GetChild(1);


            // Feet use a fixed weight of 1 for target position, target rotation and hint, unlike
            // the hands' adjustable weights.
            RightFoot.GetComponent<TwoBoneIKConstraint>().data.targetPositionWeight = 1f;
            RightFoot.GetComponent<TwoBoneIKConstraint>().data.targetRotationWeight = 1f;
            RightFoot.GetComponent<TwoBoneIKConstraint>().data.hintWeight = 1f;


            // LEFT FOOT PARAMETERS
            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.tip = FindChildByName(Avatar.transform, "LeftFoot");
            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.mid = LeftFoot.GetComponent<TwoBoneIKConstraint>().data.tip.parent;
            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.root = LeftFoot.GetComponent<TwoBoneIKConstraint>().data.mid.parent;

            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.target = LeftFoot.transform.GetChild(0);
            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.hint = LeftFoot.transform.GetChild(1);

            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.targetPositionWeight = 1f;
            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.targetRotationWeight = 1f;
            LeftFoot.GetComponent<TwoBoneIKConstraint>().data.hintWeight = 1f;
        }
        #endregion


        /// <summary>
        /// Once IK_Created is true, each physics step snaps Head back onto the avatar's head bone.
        /// It also rebuilds the head source array and the hand weights from the current fields, so
        /// slider changes made at runtime take effect. Each step searches the avatar hierarchy
        /// twice.
        /// </summary>
        private void FixedUpdate()
        {
            if (IK_Created)
            {
                Head.transform.position = FindChildByName(Avatar.transform, "Head").transform.position;
                Head.GetComponent<MultiParentConstraint>().data.constrainedObject = FindChildByName(Avatar.transform, "Head");
                MultiParentConstraint constraint = Head.GetComponent<MultiParentConstraint>();
                var sourceObjects = new WeightedTransformArray(1);
                sourceObjects[0] = new WeightedTransform(Head_target.transform, Head_Weight);
                constraint.data.sourceObjects = sourceObjects;

                RightHand.GetComponent<TwoBoneIKConstraint>().data.targetPositionWeight = Right_Hand_Weight;
                RightHand.GetComponent<TwoBoneIKConstraint>().data.targetRotationWeight = Right_Hand_Weight;

                LeftHand.GetComponent<TwoBoneIKConstraint>().data.targetPositionWeight = Left_Hand_Weight;
                LeftHand.GetComponent<TwoBoneIKConstraint>().data.targetRotationWeight = Left_Hand_Weight;
            }
        }

        /// <summary>
        /// Depth-first pre-order search: each child is tested before its descendants, and a whole
        /// subtree is searched before the next sibling. String.Contains is ordinal and
        /// case-sensitive, so any name containing the text matches and the first hit wins. The
        /// parent itself is never tested, and null is returned when nothing matches.
        /// </summary>
        private Transform FindChildByName(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name.Contains(name))
                {
                    return child;
                }

                // A null result from the subtree means the loop goes on to the next sibling.
                Transform found = FindChildByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
