using LWF;
using UnityEngine;

/// <summary>
/// Automatically sets the scale and position of the LWF movie to match/fit the bounds of a 
/// rect transform. Requires that the LWFCore has been setup to asynchronously recalculate 
/// bounds, and then invoke a function named "OnMovieLoad".  This function should then invoke 
/// Movie.GetBounds for its movie, allow the bounds function finish, and then lastly invoke the OnCalculatedBounds
/// method on this class.
/// </summary>
public class SalemLWFAutoFitTarget : MonoBehaviour {

    /// <summary>
    /// Stretch has no case in the switch: each axis keeps its own scale.
    /// </summary>
    public enum FitBehavior
    {
        Fit,
        FitX,
        FitY,
        Fill,
        Stretch
    }

    Movie movie_;
    RectTransform rectTransform_;
    public FitBehavior fitBehavior;

    void Start()
    {
        // Until Start has run, OnValidate returns early, so editor validation before play does
        // nothing.
        rectTransform_ = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Should be invoked by a MovieLoaded event, after that movies CalculateBounds method has finished
    /// </summary>
    public void OnMovieLoad(Movie movie)
    {
        movie.RequestCalculateBounds(OnCalculatedBounds);
    }

    // Called asynchronously after bounds calculations are done
    private void OnCalculatedBounds(LWF.Movie movie)
    {
        movie_ = movie;
        OnValidate();
    }

    /// <summary>
    /// Updates the scale and position  of the LWF movie
    /// </summary>
    void OnValidate()
    {
        // Returns until bounds have been calculated once and Start has run.
        if (movie_ == null || rectTransform_ == null)
        {
            return;
        }

        LWF.Bounds b = movie_.GetBounds();

        // Empty bounds give zero width or height, and the scale then becomes infinite or NaN.
        float width = b.xMax - b.xMin;
        float height = b.yMax - b.yMin;
        float tx = b.xMin + width * 0.5f;
        float ty = b.yMin + height * 0.5f;
        float sx = rectTransform_.rect.width / width;
        float sy = rectTransform_.rect.height / height;

        switch (fitBehavior)
        {
            case FitBehavior.Fit:
                sx = sy = Mathf.Min(sx, sy);
                break;
            case FitBehavior.Fill:
                sx = sy = Mathf.Max(sx, sy);
                break;
            case FitBehavior.FitX:
                sy = sx;
                break;
            case FitBehavior.FitY:
                sx = sy;
                break;
        }

        movie_.x = sx * -tx;
        movie_.y = sy * -ty;
        movie_.scaleX = sx;
        movie_.scaleY = sy;
    }
}
