/*
 * Zooms a ScrollRect's content around a point on mouse wheel, two-finger pinch or the step
 * buttons, all through zoomImage. zoomImage scales the content within minScale..maxScale and moves
 * the scroll position so the point under the cursor stays in place. Start must run first to
 * capture the ScrollRect and its content, and a drag listener keeps the normalized position within
 * 0..1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ZoomView : MonoBehaviour, UnityEngine.EventSystems.IScrollHandler
{
		public float minScale;
		public float maxScale;
		public float zoomFactor;
		public bool isEnabled;

		private RectTransform content;
		private ScrollRect tgtView;
		private Vector2 viewCorner;
		private Vector2 midNormPos;

		public ZoomView()
		{
			isEnabled=true;
			midNormPos=new Vector2(0.5f,0.5f);
		}
		
		private Callback<float>.OnResult onZoom_CB;
		public virtual void setOnZoom_CallBack(Callback<float>.OnResult func)
		{
			onZoom_CB=func;
		}

		public virtual void Awake()
		{
			// Without this, a zoomFactor of 0 would make every step a no-op.
			if(zoomFactor==0)zoomFactor=0.01f;
		}
		
		public virtual void Start()
		{
			tgtView=GetComponent<ScrollRect>();
			tgtView.onValueChanged.AddListener(OnDrag_ClampImagePos);
			
			content=tgtView.content;
		}

		public virtual void Update()
		{
			InputMobile();
		}

		public virtual void OnScroll(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if(!isEnabled)return;

			Vector2 localCursor;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, eventData.position, eventData.enterEventCamera, out localCursor);
			zoomImage(localCursor,eventData.scrollDelta.y);

		}

		
		public virtual void stepIn()
		{
			if(!isEnabled)return;
			
			// Vector2.zero is the view's local origin, so the buttons zoom around its pivot; with
			// a factor of 0.01 these steps are +5% and -2.5%.
			zoomImage(Vector2.zero,5);
		}

		public virtual void stepOut()
		{
			if(!isEnabled)return;

			zoomImage(Vector2.zero,-2.5f);
		}

		
		public virtual void InputMobile()
		{
			if(!isEnabled)return;

			if(Input.touchCount>1)
			{

				// Scrolling is disabled while pinching so the content does not pan, and it is
				// re-enabled only once every finger is lifted.
				tgtView.enabled=false;

				Touch touchZero=Input.GetTouch(0);
				Touch touchOne=Input.GetTouch(1);
				
				Vector2 tZeroPrevious=touchZero.position+touchZero.deltaPosition;
				Vector2 tOnePrevious=touchOne.position + touchOne.deltaPosition;
				
				float prevMagnitude=(touchOne.position-touchZero.position).magnitude;
				float currentMagnitude= (tOnePrevious-tZeroPrevious).magnitude;
				
				// Dividing by the screen width makes the pinch amount independent of resolution;
				// it is then scaled by 40 to form a step.
				float difference=(currentMagnitude-prevMagnitude)/Screen.width;
				
				Vector2 posZoom=(touchZero.position+touchOne.position)/2;
				
				
				Vector2 localCursor;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, posZoom, Camera.main, out localCursor);
				zoomImage(localCursor,difference*40);
				
			}else if(Input.touchCount==0){
				tgtView.enabled=true;
			}
		}
		


		public virtual void zoomImage(Vector2 viewLocalPos,float step)
		{
			
			print ("zoomImage step:"+step);
			print ("ScaleVector:"+content.localScale);
			
			// The larger axis scale is used as the current zoom.
			float scale=content.localScale.x<=content.localScale.y?content.localScale.y:content.localScale.x;
			if((scale<=minScale && step<0)||(scale>=maxScale && step>0))return;
			float scaleFactor=zoomFactor*step;
			
			// scaleFactor is a relative change: a factor of 0.01 with step 5 gives 0.05, so a
			// scale of 2 becomes 2.1. If maxScale were 2.05, scaleFactor would become 0.05/2 =
			// 0.025 so the scale lands exactly on the limit.
			float newScale=scale+scaleFactor*scale;
			
			if(newScale>maxScale)scaleFactor=(maxScale-scale)/scale;
			else if(newScale<minScale)scaleFactor=(minScale-scale)/scale;
			
			
			print ("scaleFactor:"+scaleFactor);

			if(Mathf.Abs(scaleFactor)<0.001f)return;

			Vector2 touchViewCollider = transform.TransformPoint(viewLocalPos);
			Vector2 touchContentCollider = content.InverseTransformPoint(touchViewCollider);

			// delta is how far the point under the cursor moves in world space once the content is
			// scaled, and it is subtracted from the content's corner below to cancel that drift.
			Vector2 touchContentColliderModify = touchContentCollider + (touchContentCollider * scaleFactor);
			  
			Vector2 delta=(Vector2)content.TransformPoint(touchContentColliderModify)-touchViewCollider;

			content.localScale = content.localScale + (content.localScale*scaleFactor);

			Vector3 scaleVector=content.localScale;
			// Only x and y are zoomed, so z is pinned to 1.
			scaleVector.z=1f;
			content.localScale=scaleVector;

			print ("nextScaleVector:"+content.localScale);

			viewCorner=transform.TransformPoint((transform as RectTransform).rect.min);
			
			Vector2 offset = viewCorner-(Vector2)(content.TransformPoint(content.rect.min)-(Vector3)delta);
			
			// The Scroll rect's view transform; the area that the content can move within and still remain visible.
			Vector3[] viewWorldCorners = new Vector3[4];
			(tgtView.transform as RectTransform).GetWorldCorners(viewWorldCorners);

			// The content transform;
			Vector3[] contentWorldCorners = new Vector3[4];
			content.GetWorldCorners(contentWorldCorners);

			// Calculate how far the content extends beyond the view.
			Vector2 contentWorldSize = new Vector2(contentWorldCorners[2].x - contentWorldCorners[0].x - viewWorldCorners[2].x + viewWorldCorners[0].x, contentWorldCorners[2].y - contentWorldCorners[0].y - viewWorldCorners[2].y + viewWorldCorners[0].y);
			
			// Dividing the corner offset by the part of the content that overflows the view turns
			// it into a 0..1 scroll position.
			Vector2 normOffset=new Vector2(offset.x/contentWorldSize.x,offset.y/contentWorldSize.y);


			tgtView.normalizedPosition=new Vector2(Mathf.Clamp01(normOffset.x),Mathf.Clamp01(normOffset.y));

			if (onZoom_CB!=null)onZoom_CB(content.localScale.x);
				
		}
		
		public virtual void resetZoom()
		{
			// content is set only in Start, so an earlier call does nothing.
			if(content==null)return;
			
			content.localScale=new Vector3(1f,1f,1f);
			content.transform.localPosition=new Vector3(0,0,0);
		}


		public virtual void OnDrag_ClampImagePos(Vector2 pos)
		{	
			// Unless the ScrollRect is unrestricted, the content is pulled back whenever a drag
			// pushes it past an edge.
			if(tgtView.movementType==ScrollRect.MovementType.Unrestricted)return;
			
			Vector2 offset=tgtView.normalizedPosition;
			tgtView.normalizedPosition=new Vector2(Mathf.Clamp01(offset.x),Mathf.Clamp01(offset.y));
		}

}
