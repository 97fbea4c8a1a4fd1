/*
 * Lets a UI element follow the pointer during a drag: each begin and drag event projects the
 * pointer onto a rect plane and moves and rotates the element to match.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler 
{
	private RectTransform	_draggingPlane;	
	private RectTransform 	_rt;

	void Awake() 
	{
		_rt = transform as RectTransform;
	}
    
    public void OnBeginDrag(PointerEventData eventData) 
    {
        // Uses the element's own rect as the plane, so one exists even when nothing is under the
        // pointer.
        _draggingPlane = transform as RectTransform;
        SetDraggedPosition(eventData);
    }

    public void OnDrag(PointerEventData data) 
    {
		SetDraggedPosition(data);
    }

    private void SetDraggedPosition(PointerEventData data) 
    {
        // Takes the plane of whatever rect the pointer is over; otherwise the last plane is kept.
        if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
			_draggingPlane = data.pointerEnter.transform as RectTransform;

        Vector3 globalMousePos;
        // If the projection fails, the element stays where it was.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_draggingPlane, data.position, data.pressEventCamera, out globalMousePos)) 
        {
            _rt.position = globalMousePos;
            _rt.rotation = _draggingPlane.rotation;
        }
    }

    public void OnEndDrag(PointerEventData eventData) 
    {
        transform.position = _rt.position;
    }
}
