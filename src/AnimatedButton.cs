/*
 * Button that reacts to pointer down rather than to a full click. A left-button press while
 * interactable and active sets the Animator's "Pressed" trigger, then raises onClick 0.1 s later.
 * The Animator is fetched in Start, so presses rely on Start having run on an object that carries
 * an Animator.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class AnimatedButton : UIBehaviour, IPointerDownHandler
{
    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    Animator m_animator;

    public bool interactable = true;
	
    // Methods
    protected override void Start()
    {
        base.Start();
        m_animator = GetComponent<Animator>();
    }

    public ButtonClickedEvent onClick
    {
        get
        {
            return m_OnClick;
        }
        set
        {
            m_OnClick = value;
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left || !interactable)
        {
            return;
        }
        Press();
    }

    private void Press()
    {
        if (!IsActive())
        {
            return;
        }
        m_animator.SetTrigger("Pressed");
        // Invoke finds the method by its name string, so renaming InvokeOnClickAction would stop
        // the delayed click without a compile error.
        Invoke("InvokeOnClickAction", .1f);
    }

    private void InvokeOnClickAction()
    {
        this.m_OnClick.Invoke();
    }

    // Nested Types
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }
}
