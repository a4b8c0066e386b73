// Stand-in for the XR Interaction Toolkit's interaction core (UnityEngine.XR.Interaction.Toolkit): interaction manager, controllers, ray interactor, grab interactable, select events.
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine.XR.Interaction.Toolkit
{
    /// <summary>The game's overrides read nothing from the select events' data.</summary>
    public class SelectEnterEventArgs { }
    public class SelectExitEventArgs { }

    /// <summary>
    /// Each frame lets its interactors select or let go; an interactable is held by one interactor
    /// at a time. Interactors and interactables without a manager find one, or make one.
    /// </summary>
    public class XRInteractionManager : MonoBehaviour
    {
        private readonly List<XRBaseInteractor> m_Interactors = new List<XRBaseInteractor>();

        internal static XRInteractionManager FindOrCreate()
        {
            XRInteractionManager manager = FindObjectOfType<XRInteractionManager>();
            return manager != null ? manager : new GameObject("XR Interaction Manager").AddComponent<XRInteractionManager>();
        }

        internal void Register(XRBaseInteractor interactor)
        {
            if (!m_Interactors.Contains(interactor)) m_Interactors.Add(interactor);
        }

        internal void Unregister(XRBaseInteractor interactor)
        {
            if (interactor.hasSelection) SelectExit(interactor, interactor.m_Selected);
            m_Interactors.Remove(interactor);
        }

        protected virtual void Update()
        {
            foreach (XRBaseInteractor interactor in m_Interactors.ToArray())
                if (interactor != null && interactor.isActiveAndEnabled) interactor.Process();
        }

        internal void SelectEnter(XRBaseInteractor interactor, XRBaseInteractable interactable)
        {
            if (interactable.m_Selector != null) SelectExit(interactable.m_Selector, interactable);
            if (interactor.hasSelection) SelectExit(interactor, interactor.m_Selected);
            interactor.m_Selected = interactable;
            interactable.m_Selector = interactor;
            interactable.SelectEntered(new SelectEnterEventArgs());
        }

        internal void SelectExit(XRBaseInteractor interactor, XRBaseInteractable interactable)
        {
            if (interactor.m_Selected != interactable) return;
            interactor.m_Selected = null;
            interactable.m_Selector = null;
            interactable.SelectExited(new SelectExitEventArgs());
        }
    }

    /// <summary>A tracked controller; its select state is what its interactors act on.</summary>
    public class XRBaseController : MonoBehaviour
    {
        internal virtual bool selectPressed => false;

        /// <summary>No haptic device exists in the stand-in, so nothing rumbles (false, as Unity with no device).</summary>
        public virtual bool SendHapticImpulse(float amplitude, float duration) => false;
    }

    /// <summary>Enables its actions while enabled; select counts as pressed from value 0.5.</summary>
    public class ActionBasedController : XRBaseController
    {
        [SerializeField] private InputActionProperty m_SelectAction;
        [SerializeField] private InputActionProperty m_ActivateAction;

        public InputActionProperty selectAction { get => m_SelectAction; set => m_SelectAction = value; }
        public InputActionProperty activateAction { get => m_ActivateAction; set => m_ActivateAction = value; }

        internal override bool selectPressed => m_SelectAction.action != null && m_SelectAction.action.ReadValue<float>() >= 0.5f;

        protected virtual void OnEnable()
        {
            m_SelectAction.action?.Enable();
            m_ActivateAction.action?.Enable();
        }

        protected virtual void OnDisable()
        {
            m_SelectAction.action?.Disable();
            m_ActivateAction.action?.Disable();
        }
    }

    /// <summary>
    /// Selects the target it points at when its controller's select is pressed (the press, not the
    /// hold) and lets go when select is released; a held grab interactable follows it.
    /// </summary>
    public class XRBaseInteractor : MonoBehaviour
    {
        [SerializeField] private XRInteractionManager m_InteractionManager;
        [SerializeField] private XRBaseController m_Controller;
        internal XRBaseInteractable m_Selected;
        private bool m_WasSelectActive;

        public XRInteractionManager interactionManager => m_InteractionManager;

        /// <summary>Defaults to the controller on this object or a parent.</summary>
        private XRBaseController xrController
        {
            get { if (m_Controller == null) m_Controller = GetComponentInParent<XRBaseController>(); return m_Controller; }
        }

        public bool hasSelection => m_Selected != null;

        protected virtual void OnEnable()
        {
            if (m_InteractionManager == null) m_InteractionManager = XRInteractionManager.FindOrCreate();
            m_InteractionManager.Register(this);
        }

        protected virtual void OnDisable()
        {
            if (m_InteractionManager != null) m_InteractionManager.Unregister(this);
            m_WasSelectActive = false;
        }

        /// <summary>The interactable this interactor would select now.</summary>
        protected virtual bool TryGetSelectTarget(out XRBaseInteractable target)
        {
            target = null;
            return false;
        }

        internal void Process()
        {
            XRBaseController controller = xrController;
            bool selectActive = controller != null && controller.selectPressed;
            if (!ReferenceEquals(m_Selected, null) && m_Selected == null) m_Selected = null; // destroyed meanwhile
            if (m_Selected != null)
            {
                if (!selectActive) m_InteractionManager.SelectExit(this, m_Selected);
            }
            else if (selectActive && !m_WasSelectActive && TryGetSelectTarget(out XRBaseInteractable target))
                m_InteractionManager.SelectEnter(this, target);
            m_WasSelectActive = selectActive;
            if (m_Selected is XRGrabInteractable grab && grab != null) grab.Follow(transform);
        }
    }

    /// <summary>Casts along its transform's forward (Physics.Raycast) up to its max raycast distance.</summary>
    public class XRRayInteractor : XRBaseInteractor
    {
        [SerializeField] private float m_MaxRaycastDistance = 30f;

        /// <summary>The ray's nearest hit; none while the interactor is off.</summary>
        public bool TryGetCurrent3DRaycastHit(out RaycastHit raycastHit)
        {
            raycastHit = default;
            return isActiveAndEnabled && Physics.Raycast(transform.position, transform.forward, out raycastHit, m_MaxRaycastDistance);
        }

        protected override bool TryGetSelectTarget(out XRBaseInteractable target)
        {
            target = TryGetCurrent3DRaycastHit(out RaycastHit hit) ? hit.collider.GetComponentInParent<XRBaseInteractable>() : null;
            return target != null && target.isActiveAndEnabled;
        }
    }

    public class XRBaseInteractable : MonoBehaviour
    {
        internal XRBaseInteractor m_Selector;

        /// <summary>A copy of a held object starts free.</summary>
        protected virtual void Awake()
        {
            m_Selector = null;
        }

        /// <summary>Disabling or destroying a held object lets go of it first.</summary>
        protected virtual void OnDisable()
        {
            if (m_Selector != null) m_Selector.interactionManager.SelectExit(m_Selector, this);
        }

        protected virtual void OnSelectEntered(SelectEnterEventArgs args) { }
        protected virtual void OnSelectExited(SelectExitEventArgs args) { }
        internal void SelectEntered(SelectEnterEventArgs args) => OnSelectEntered(args);
        internal void SelectExited(SelectExitEventArgs args) => OnSelectExited(args);
    }

    /// <summary>While held it takes the holding interactor's position and rotation each frame.</summary>
    public class XRGrabInteractable : XRBaseInteractable
    {
        internal void Follow(Transform attach)
        {
            transform.position = attach.position;
            transform.rotation = attach.rotation;
        }
    }
}
