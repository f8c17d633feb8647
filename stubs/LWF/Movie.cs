// Stand-in for LWF (the Flash-animation renderer), its movie types: loads no frames, draws
// nothing, raises the callbacks the code waits for. A Movie is a playhead without content:
// it has a nominal length of Movie.StandInTotalFrames frames (enough to pass every frame number
// the client waits for), starts playing at frame 0 and, while playing, moves one frame per
// update of its LWFObject, wrapping to 0 after the last frame as a Flash movie does. Each frame
// it enters raises its enterFrame handlers once (a goto enters its frame at the next update);
// a stopped movie raises none. Bounds are empty (all zero).
using System;
using System.Collections.Generic;

namespace LWF
{
    /// A loaded LWF; the stand-in holds only its name.
    public class LWF
    {
        internal LWF(string name) { this.name = name; }

        public string name { get; private set; }

        /// Whether buttons that neither allow nor deny input intercept it; kept, nothing is pressed.
        public bool interceptByNotAllowOrDenyButtons = true;
    }

    /// LWF's binary movie data. The stand-in never reads any.
    public class Data
    {
    }

    /// A movie's bounding box in its own units.
    public class Bounds
    {
        public float xMin;
        public float xMax;
        public float yMin;
        public float yMax;

        public Bounds(float xMin, float xMax, float yMin, float yMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            this.yMin = yMin;
            this.yMax = yMax;
        }
    }

    /// A movie clip: a playhead over StandInTotalFrames empty frames.
    public class Movie
    {
        /// The nominal length of every movie. No frames are loaded, so the length can't be read
        /// from data; this one is longer than the highest frame the client waits for (434).
        public const int StandInTotalFrames = 500;

        readonly List<Action<Movie>> boundsRequests_ = new List<Action<Movie>>();
        bool playing_ = true;
        bool entered_ = true;   // frame 0 is entered on the first update

        internal Movie(string name) { this.name = name; }

        public string name { get; private set; }

        /// 0-based: frames run from 0 to totalFrames - 1.
        public int currentFrame { get; private set; }

        public int totalFrames { get { return StandInTotalFrames; } }

        public float x { get; set; }
        public float y { get; set; }
        public float scaleX { get; set; } = 1f;
        public float scaleY { get; set; } = 1f;

        /// Moves to `frame` and plays on from it; the frame is entered at the next update.
        public void GotoAndPlay(int frame)
        {
            Goto(frame);
            playing_ = true;
        }

        internal void GotoAndStop(int frame)
        {
            Goto(frame);
            playing_ = false;
        }

        /// Stops the playhead where it is.
        public void Stop() { playing_ = false; }

        /// Applies the movie's position and scale; with nothing drawn there is nothing to do.
        public void Exec() { }

        /// The bounds are "calculated" and the callback raised at the LWFObject's next update,
        /// after the movie's load handlers and before its enterFrame handlers.
        public void RequestCalculateBounds(Action<Movie> callback)
        {
            if (callback != null) boundsRequests_.Add(callback);
        }

        /// Empty: the movie has no content.
        public Bounds GetBounds() { return new Bounds(0f, 0f, 0f, 0f); }

        void Goto(int frame)
        {
            currentFrame = Math.Max(0, Math.Min(frame, totalFrames - 1));
            entered_ = true;
        }

        /// Answers the bounds requests made before this update.
        internal void RaiseBoundsCallbacks()
        {
            if (boundsRequests_.Count == 0) return;
            Action<Movie>[] requests = boundsRequests_.ToArray();
            boundsRequests_.Clear();
            foreach (Action<Movie> callback in requests) callback(this);
        }

        /// One update: true when a frame was entered (a goto, or a step while playing).
        internal bool Step()
        {
            if (entered_)
            {
                entered_ = false;
                return true;
            }
            if (!playing_) return false;
            currentFrame = currentFrame + 1 >= totalFrames ? 0 : currentFrame + 1;
            return true;
        }
    }
}
