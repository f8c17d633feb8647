/*
 * Wraps an LWF movie as a Unity component that plays a frame range, with optional looping, and can
 * scale the movie to fit a RectTransform. LoadLWF passes preloaded bytes and a texture to the base
 * Load and registers OnLwfLoaded, which hooks the movie events. OnLwfMovieLoaded finds the child
 * renderers, applies any pending Play or Stop, and requests bounds when fitting is on.
 * OnCalculatedBounds sets position and scale and raises didRecalculateBounds_, so a later render
 * re-executes the movie and shows the renderers hidden during fitting. Before loading finishes,
 * Play and Stop only record intent in shouldPlay_.
 */
using System;
using UnityEngine;
using LWF;
using UnityEngine.Events;

public class SalemLWF : LWFObject {

    public int StartFrame;
    /// <summary>
    /// Zero or below counts back from the last frame: with 100 total frames, -5 ends at frame 95
    /// and 0 ends at 100.
    /// </summary>
    public int EndFrame;
    /// <summary>
    /// Frame the movie jumps to on reaching the end frame while Looping is set.
    /// </summary>
    public int LoopTo;

    public bool Looping = true;

    public FitBehavior FitToTransformBehavior;

    public RectTransform FitToTransform;

    [ReadOnly]
    public int CurrentFrame;
    public enum FitBehavior
    {
        None,
        Fit,
        FitX,
        FitY,
        Fill,
        Stretch,
        Center
    }

    LWF.Movie movie_;
    string LwfName_;
    public string LwfName { get { return LwfName_; } }

    string movieName_;
    public string MovieName { get { return movieName_; } }
    public bool Visible { get { return isVisible_; } set { isVisible_ = value; EnableRenderers(isVisible_); } }
    bool isVisible_ = true;
    /// <summary>
    /// Makes OnLwfMovieRender let the first render pass before it acts on new bounds.
    /// </summary>
    bool isFirstFrame = true;

    bool isLoaded_;
    bool shouldPlay_;
    bool autoPlay_;

    /// <summary>
    /// Raised by OnCalculatedBounds and cleared by the first render that acts on it.
    /// </summary>
    bool didRecalculateBounds_ = false;

    bool isRaycastTarget_ = true;

    MeshRenderer meshRenderer_;
    LWF.UIVertexRenderer.UIVertexComponent vertexRenderer_;

    #region Events
    [Serializable]
    public class LWFMovieEvent : UnityEvent<LWF.Movie> { }

    [SerializeField]
    public LWFMovieEvent onLwfMovieLoaded;
    public event Action<Movie> OnMovieFrame = (a) => {};
 
    public UnityEvent<int> LwfLoadedCallback;

    #endregion

    public void LoadLWF(string InstanceName, LWFData lwfData, 
                        bool useStencilShader = false, 
                        bool isRaycastTarget=true, 
                        bool autoPlay = true)
    {
        LwfName_ = InstanceName;
        autoPlay_ = autoPlay;

        // The last path segment becomes the movie name used for events and playback:
        // "ui/anim/intro" gives "intro".
        var splits = LwfName_.Split('/');
        movieName_ = splits[splits.Length - 1];

        // Both loaders ignore the requested file name, so every texture request gets the same
        // texture and every data request the same bytes.
        Func<string, Texture2D> loadTexture = (filename) =>
        {
            return lwfData.Texture;
        };
        Func<string, byte[]> loadData = (filename) =>
        {
            return lwfData.Data;
        };
        Action<Texture2D> compressTexture = (texture) =>
        {
        };

        AddLoadCallback(OnLwfLoaded);

        // The stencil option selects Unity's built-in UI/Default shader; otherwise the shader
        // named LWF is used.
        String shaderName = useStencilShader == true ? "UI/Default" : "LWF";
        isRaycastTarget_ = isRaycastTarget;
        Load(InstanceName, (string)null, "", 0.0f, 1.0f, 0, (Camera)null, (Camera)null, true, false, (Func<LWF.Data, bool>)null, (Action<LWFObject>)null, (Action<LWFObject>)null, loadData, loadTexture, compressTexture, shaderName);
    }

    public void Play(int startFrame, int endFrame, int loopFrame, bool looping)
    {
        StartFrame = startFrame;
        EndFrame = endFrame;
        LoopTo = loopFrame;
        Looping = looping;
        Play();
    }

    /// <summary>
    /// Before loading finishes, this only sets shouldPlay_; OnLwfMovieLoaded then starts playback
    /// from StartFrame.
    /// </summary>
    public void Play()
    {
        if (isLoaded_)
        {
            GotoAndPlayMovie(movieName_, StartFrame, false);
        }
        else
        {
            shouldPlay_ = true;
        }
    }

    /// <summary>
    /// Before loading finishes, this clears a pending Play; if autoPlay was false, the movie is
    /// then stopped at StartFrame once it loads.
    /// </summary>
    public void Stop()
    {
        if (isLoaded_)
        {
            GotoAndStopMovie(movieName_, StartFrame, false);
        }
        else
        {
            shouldPlay_ = false;
        }
    }

    /// <summary>
    /// Either renderer is null until the movie loads; raycastTarget is reapplied on every call from
    /// the value given to LoadLWF.
    /// </summary>
    public void EnableRenderers(bool enabled)
    {
        if (meshRenderer_ != null)
        {
            meshRenderer_.enabled = enabled;
        }

        if (vertexRenderer_ != null)
        {
            vertexRenderer_.enabled = enabled;
            vertexRenderer_.raycastTarget = isRaycastTarget_;
        }
    }
    
    void OnLwfLoaded(LWF.LWFObject lwfObject)
    {
        lwfObject.AddMovieEventHandler(movieName_, OnLwfMovieLoaded, null, null, OnLwfMovieFrame, null, OnLwfMovieRender, null);
    }

    void OnLwfMovieRender(LWF.Movie movieClip)
    {
        // Once bounds are applied and the first render has passed, Exec is called a single time
        // and the renderers hidden for fitting are shown again.
        if (didRecalculateBounds_ && !isFirstFrame)
        {
            didRecalculateBounds_ = false;

            movieClip.Exec();

            EnableRenderers(Visible);
        }
        else if (isFirstFrame)
        {
            isFirstFrame = false;
        }
    }

    void OnLwfMovieFrame(LWF.Movie movieClip)
    {
        CurrentFrame = movieClip.currentFrame;
        // Example: EndFrame -5 with 100 total frames gives 95; EndFrame 30 gives 30.
        int end = EndFrame <= 0 ? movieClip.totalFrames + EndFrame : EndFrame;

        OnMovieFrame(movieClip);

        if (movieClip.currentFrame == end)
        {
            if (Looping)
            {
                movieClip.GotoAndPlay(LoopTo);
            }
            else
            {
                movieClip.Stop();
            }
        }
    }

    /// <summary>
    /// Creates the event if serialization left it null, so listeners can be added before the movie
    /// loads.
    /// </summary>
    public void AddLwfMovieLoadedAction(UnityAction<LWF.Movie> action)
    {
        if (onLwfMovieLoaded == null)
        {
            onLwfMovieLoaded = new LWFMovieEvent();
        }

        onLwfMovieLoaded.AddListener(action);
    }

    void OnLwfMovieLoaded(LWF.Movie m)
    {
        movie_ = m;

        meshRenderer_ = gameObject.transform.GetChild(0).GetComponent<MeshRenderer>();
        vertexRenderer_ = gameObject.transform.GetChild(0).GetComponent<LWF.UIVertexRenderer.UIVertexComponent>();


        // While fitting, the renderers stay hidden so the unscaled movie is not drawn before
        // OnLwfMovieRender re-enables them.
        if (FitToTransformBehavior != FitBehavior.None)
        {
            EnableRenderers(false);
        }
        else
        {
            EnableRenderers(isVisible_);
        }

        // Resets to unit scale at the origin so the fit starts from a known transform.
        m.scaleX = 1.0f;
        m.scaleY = 1.0f;
        m.x = 0;
        m.y = 0;

        if (onLwfMovieLoaded != null)
        {
            onLwfMovieLoaded.Invoke(m);
        }

        // Listeners above run while isLoaded_ is still false, so a Play they call only sets
        // shouldPlay_, and the check just below applies it.
        isLoaded_ = true;

        if (shouldPlay_)
        {
            GotoAndPlayMovie(movieName_, StartFrame, false);
        }
        else if (autoPlay_ == false)
        {
            GotoAndStopMovie(movieName_, StartFrame, false);
        }

        if (FitToTransformBehavior != FitBehavior.None)
        {
            m.RequestCalculateBounds(new Action<Movie>(OnCalculatedBounds));
        }
    }

    // Called asynchronously after bounds calculations are done; This fits the LWF to a transform
    void OnCalculatedBounds(LWF.Movie m)
    {
        if (FitToTransform != null)
        {
            LWF.Bounds b = movie_.GetBounds();

            // Example: bounds 0..200 by 0..100 fitted into a 400 by 300 rect give a center of
            // (100, 50), sx 2 and sy 3.
            float width = b.xMax - b.xMin;
            float height = b.yMax - b.yMin;
            float tx = b.xMin + width * 0.5f;
            float ty = b.yMin + height * 0.5f;
            float sx = FitToTransform.rect.width / width;
            float sy = FitToTransform.rect.height / height;

            switch (FitToTransformBehavior)
            {
                case FitBehavior.Fit:
                    // Uses the smaller scale on both axes so the whole movie fits: 2 in the
                    // example.
                    sx = sy = Mathf.Min(sx, sy);
                    break;
                case FitBehavior.Fill:
                    // Uses the larger scale on both axes so the rect is covered: 3 in the example.
                    sx = sy = Mathf.Max(sx, sy);
                    break;
                case FitBehavior.FitX:
                    sy = sx;
                    break;
                case FitBehavior.FitY:
                    sx = sy;
                    break;
                case FitBehavior.Center:
                    // Keeps the current scale, which is 1 after the reset on load, and only
                    // recenters; Stretch has no case and keeps sx and sy separate.
                    sx = movie_.scaleX;
                    sy = movie_.scaleY;
                    break;
            }

            // Shifts by the scaled center so the middle of the bounds sits at the origin: with Fit
            // in the example, x is -200 and y is -100.
            movie_.x = sx * -tx;
            movie_.y = sy * -ty;
            movie_.scaleX = sx;
            movie_.scaleY = sy;
        }
        else
        {
            Debug.LogWarning("FitToTransformBehavior set, but FitToTransform is null. FitToTransformBehavior Ignored");
        }

        // Raised even when no transform is set, so the renderers hidden for fitting still come
        // back on a later render.
        didRecalculateBounds_ = true;
    }
}
