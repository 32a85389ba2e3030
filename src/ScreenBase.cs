using UnityEngine;

/// <summary>
/// Base of every screen. The screen slides, one screen width at a time, from positionAtZero to
/// positionAtOne as MasterController.m_AnimationParameter goes from 0 to 1; a screen that has
/// left the center is set inactive once the slide ends.
/// </summary>
public class ScreenBase : MonoBehaviour
{
	public enum Position
	{
		Left,
		Center,
		Right
	}

	public Position positionAtZero;
	public Position positionAtOne;
	protected MasterController.ScreenState mScreenState;
	protected MasterController mMasterController;

	public MasterController.ScreenState ScreenState
	{
		get
		{
			return mScreenState;
		}
	}

	protected virtual void Awake()
	{
		mMasterController = GameObject.Find("MasterController").GetComponent<MasterController>();
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		float t = mMasterController.m_AnimationParameter;
		RectTransform rect = gameObject.GetComponent<RectTransform>();
		rect.anchoredPosition = Vector2.Lerp(ScreenOffset(positionAtZero), ScreenOffset(positionAtOne), t);
		if(t >= 1.0f && Position.Center != positionAtOne)
		{
			gameObject.SetActive(false);
		}
	}

	private Vector2 ScreenOffset(Position position)
	{
		return new Vector2(((int)position - (int)Position.Center) * Screen.width, 0.0f);
	}

	public virtual void OnEnterScreenState()
	{
	}

	public virtual void OnExitScreenState()
	{
	}

	public void DismissLeft()
	{
		positionAtZero = Position.Center;
		positionAtOne = Position.Left;
	}

	public void DismissRight()
	{
		positionAtZero = Position.Center;
		positionAtOne = Position.Right;
	}

	public void ShowFromLeft()
	{
		positionAtZero = Position.Left;
		positionAtOne = Position.Center;
	}

	public void ShowFromRight()
	{
		positionAtZero = Position.Right;
		positionAtOne = Position.Center;
	}
}
