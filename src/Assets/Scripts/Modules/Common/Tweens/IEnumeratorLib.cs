/*
 * Tweens written as IEnumerators, advanced one step per MoveNext call, usually once a frame by a
 * coroutine runner. BaseTween turns elapsed frame time into a progress value from 0 to 1 and
 * passes it through Interpolate to a subclass's Update. TweenSequence runs its children one after
 * another, and ParallelTween steps all of them together until none reports more work. TweenDelay
 * only uses up time, while CustomTween, ImageColorTween and PopTween apply the progress to a
 * callback, an Image color or a RectTransform scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseTween : IEnumerator
{
	protected float duration = 1f;
	
	/// <summary>
	/// The default is identity (linear). Subclasses keep it when the constructor's Interpolate
	/// argument is null.
	/// </summary>
	protected Func<float,float> Interpolate = (float f) => { return f;};
	private float elasped = 0;
	
	/// <summary>
	/// Most of your work should be done in here. This is the 
	/// actual implementation of your tween. Once you have 
	/// percent done, update whatever property it is you are 
	/// animating.
	/// </summary>
	/// <param name="percentDone">
	/// Percent complete: from 0 to 1.
	/// </param>
	protected abstract void Update(float percentDone);
	
	public object Current {get;set;}
	
	/// <summary>
	/// Progress is computed before the frame time is added, so the first call applies 0 and the
	/// call that reaches 1 still applies 1 before returning false. Example: duration 0.5 and
	/// deltaTime 0.25 apply 0, then 0.5, then 1, and the third call returns false.
	/// </summary>
	public bool MoveNext () 
	{
		float alpha = elasped/duration;
		
		bool keepGoing = true;
		if(alpha >= 1){
			alpha = 1f;
			keepGoing = false;
		}
		
		elasped += Time.deltaTime;
		Update( Interpolate(alpha) );
		
		return keepGoing;
	}
	
	public void Reset () 
	{
		elasped = 0;
		// Applies progress 0 right away, so the animated property returns to its start state.
		Update(elasped);
	}
}

public class TweenSequence : IEnumerator
{
	protected List<IEnumerator> sequence_ = new List<IEnumerator>();
	
	protected int sequenceIndex_ = 0;
	protected IEnumerator current_ = null;
	
	public object Current { get { return current_; } }
	
	public TweenSequence(params IEnumerator[] list)
	{
		Add(list);
	}
	
	public TweenSequence Add(params IEnumerator[] list)
	{
		this.sequence_.AddRange(list);
		return this;
	}
	
	public bool MoveNext () 
	{
		if(sequenceIndex_ >= sequence_.Count)
		{
			return false;
		}
		
		// The call in which a child finishes still returns true, so moving to the next child uses
		// up a step. False comes only on the call after the last child ends.
		if(sequence_[sequenceIndex_].MoveNext() == false)
		{
			sequenceIndex_ += 1;
		}

		return true;
	}
	
	public void Reset () 
	{
		sequenceIndex_ = 0;
		
		foreach(IEnumerator coroutine in sequence_)
		{
			coroutine.Reset();
		}
	}
}


public class ParallelTween : IEnumerator
{
	private List<IEnumerator> list_;
	
	public ParallelTween(params IEnumerator[] items)
	{
		list_ = new List<IEnumerator>(items);
	}
	
	public object Current {get;set;}
	
	public bool MoveNext () 
	{
		bool running = false;
		
		foreach (IEnumerator i in list_ )
		{
			// MoveNext is written first so that it runs on every child even after running is
			// already true.
			running = i.MoveNext() || running;
		}
		
		return running && list_ != null && list_.Count > 0;
	}
	
	public void Reset () 
	{
		foreach (IEnumerator i in list_ )
		{
			i.Reset();
		}
	}
}


public class TweenDelay : BaseTween
{
	public TweenDelay(float delay)
	{
		duration = delay;
	}
	
	/// <summary>
	/// Nothing is animated; the tween only takes up duration seconds, for example inside a
	/// TweenSequence.
	/// </summary>
	protected override void Update(float percentDone)
	{

	}
}




public class CustomTween : BaseTween
{
	Action<float> actionToPerform_;
	
	public CustomTween(Action<float> actionToPerform , float duration = 1f, Func<float,float> Interpolate = null)
	{
		actionToPerform_ = actionToPerform;
		this.duration = duration;
		this.Interpolate = Interpolate ?? this.Interpolate;
	}
	
	protected override void Update(float percentDone)
	{
		actionToPerform_(percentDone);
	}
}


/// <summary>
/// Tweens Color for Images.
/// </summary>
public class ImageColorTween : BaseTween
{
	Color start;
	Color end;
	
	Image image;
	
	public ImageColorTween(Image image, Color start, Color end, float duration, Func<float,float> Interpolate = null)
	{
		this.image = image;
		this.duration = duration;
		
		this.start = start;
		this.end = end;
		
		this.Interpolate = Interpolate ?? this.Interpolate;
	}
	
	
	protected override void Update(float percentDone)
	{
		// Color.Lerp clamps progress to 0..1, so an Interpolate that overshoots cannot push the
		// color past start or end.
		image.color = Color.Lerp(start,end,percentDone);
	}
}



public class PopTween : BaseTween
{
	Vector3 startScale;
	Vector3 endScale;
	
	RectTransform rt;
	public PopTween(string name, RectTransform rt, Vector2 startScale, Vector2 endScale, float duration, Func<float,float> Interpolate = null)
	{
		this.rt = rt;
		this.duration = duration;
		
		this.startScale = startScale;
		this.endScale = endScale;
		
		this.Interpolate = Interpolate ?? this.Interpolate;

		Debug.LogFormat( "PopTween on {0}: StartScaleX ({1}) StartScaleY({2}) | EndScaleX ({3}) EndScaleY({4})", name, startScale.x, startScale.y, endScale.x, endScale.y);
	}
	
	protected override void Update(float percentDone)
	{
		// Vector3.Lerp clamps progress to 0..1 in the same way. The constructor's Vector2 scales
		// become Vector3 with z 0.
		rt.localScale = Vector3.Lerp(startScale,endScale,percentDone);
	}
}
