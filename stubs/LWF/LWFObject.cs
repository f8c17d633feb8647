// Stand-in for LWF (the Flash-animation renderer), its Unity component LWFObject: loads no
// frames, draws nothing, raises the callbacks the code waits for. Load reads no data: it makes
// the LWF (named after the last part of its path), a renderer child object (first child; a
// UIVertexComponent for the UI renderer types, a MeshRenderer for the others) and calls the
// load callbacks at once. Movies are named by the handlers and gotos that mention them and
// made on demand (see Movie.cs). Each Update of the component then: raises a movie's load and
// postLoad handlers the first update after they were added, answers its bounds requests,
// raises enterFrame when the movie enters a frame, then update and render. An inactive
// object gets no Update, so its movies wait, as in Unity. Destroying the
// component raises the unload handlers and the destroy callback.
// The client names the component both `LWFObject` (most files, in no namespace) and
// `LWF.LWFObject`: the global LWFObject is the one to use; LWF.LWFObject is its base, where the
// members live, and nothing else can derive from it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
    public abstract class LWFObject : MonoBehaviour
    {
        public enum RendererType
        {
            Material,
            MeshWithStencil,
            Expand,
            TRIANGLE,
            Canvas,
            CanvasRenderer,
            UIVertex,
            UIVertexRenderer
        }

        sealed class Handlers
        {
            public Action<Movie> load, postLoad, unload, enterFrame, update, render, postRender;
            public bool loadRaised;
        }

        sealed class Entry
        {
            public Movie movie;
            public readonly List<Handlers> handlers = new List<Handlers>();
        }

        readonly Dictionary<string, Entry> movies_ = new Dictionary<string, Entry>();
        readonly List<Entry> order_ = new List<Entry>();
        readonly List<Action<global::LWFObject>> loadCallbacks_ = new List<Action<global::LWFObject>>();
        Action<global::LWFObject> destroyCallback_;
        GameObject rendererObject_;
        bool autoUpdate_ = true;
        string sortingLayerName_ = "Default";
        int sortingOrder_;
        float alpha_ = 1f;
        float scaleX_ = 1f, scaleY_ = 1f;

        internal LWFObject() { }

        public RendererType rendererType;

        /// The loaded LWF; null until Load.
        public LWF lwf;

        public string sortingLayerName
        {
            get { return sortingLayerName_; }
            set { sortingLayerName_ = value; ApplySorting(); }
        }

        public int sortingOrder
        {
            get { return sortingOrder_; }
            set { sortingOrder_ = value; ApplySorting(); }
        }

        /// Kept; nothing is drawn.
        public void SetAlpha(float alpha) { alpha_ = alpha; }

        /// Kept; nothing is drawn.
        public void Scale(float scaleX, float scaleY) { scaleX_ = scaleX; scaleY_ = scaleY; }

        /// Called when a Load finishes (at once, if this object has loaded already).
        public void AddLoadCallback(Action<global::LWFObject> callback)
        {
            if (callback == null) return;
            if (lwf != null) callback(Self);
            else loadCallbacks_.Add(callback);
        }

        /// "Loads" the LWF at `path`: no data, texture or font is read and no loader given is
        /// called. Makes the LWF and its renderer child, then calls the load callbacks. True.
        public bool Load(string path, string texturePrefix = "", string fontPrefix = "",
            float zOffset = 0f, float zRate = 1f, int renderQueueOffset = 0,
            Camera renderCamera = null, Camera inputCamera = null,
            bool autoUpdate = true, bool useAdditionalColor = false,
            Func<Data, bool> lwfDataCallback = null,
            Action<global::LWFObject> lwfLoadCallback = null,
            Action<global::LWFObject> lwfDestroyCallback = null,
            Func<string, byte[]> lwfDataLoader = null,
            Func<string, Texture2D> textureLoader = null,
            Action<Texture2D> textureUnloader = null,
            string shaderName = "LWF")
        {
            string name = path ?? "";
            int slash = name.LastIndexOf('/');
            if (slash >= 0) name = name.Substring(slash + 1);

            if (rendererObject_ != null) Destroy(rendererObject_);
            autoUpdate_ = autoUpdate;
            destroyCallback_ = lwfDestroyCallback;
            lwf = new LWF(name);
            rendererObject_ = MakeRendererObject(name);

            if (lwfLoadCallback != null) loadCallbacks_.Add(lwfLoadCallback);
            Action<global::LWFObject>[] callbacks = loadCallbacks_.ToArray();
            loadCallbacks_.Clear();
            foreach (Action<global::LWFObject> callback in callbacks) callback(Self);
            return true;
        }

        /// Handlers for the movie named `instanceName` (made if not yet known). load and
        /// postLoad run at the next update; enterFrame, update and render at each update after.
        public void AddMovieEventHandler(string instanceName,
            Action<Movie> load = null, Action<Movie> postLoad = null, Action<Movie> unload = null,
            Action<Movie> enterFrame = null, Action<Movie> update = null, Action<Movie> render = null,
            Action<Movie> postRender = null)
        {
            GetEntry(instanceName).handlers.Add(new Handlers
            {
                load = load, postLoad = postLoad, unload = unload, enterFrame = enterFrame,
                update = update, render = render, postRender = postRender
            });
        }

        /// Moves the named movie to `frame` and plays; with `execute`, the frame is entered now.
        public void GotoAndPlayMovie(string instanceName, int frame, bool execute = true)
        {
            Entry entry = GetEntry(instanceName);
            entry.movie.GotoAndPlay(frame);
            if (execute && lwf != null) Exec(entry);
        }

        /// Moves the named movie to `frame` and stops; with `execute`, the frame is entered now.
        public void GotoAndStopMovie(string instanceName, int frame, bool execute = true)
        {
            Entry entry = GetEntry(instanceName);
            entry.movie.GotoAndStop(frame);
            if (execute && lwf != null) Exec(entry);
        }

        void Update()
        {
            if (lwf == null || !autoUpdate_) return;
            foreach (Entry entry in order_.ToArray())
            {
                foreach (Handlers h in entry.handlers.ToArray())
                {
                    if (h.loadRaised) continue;
                    h.loadRaised = true;
                    if (h.load != null) h.load(entry.movie);
                    if (h.postLoad != null) h.postLoad(entry.movie);
                }
                entry.movie.RaiseBoundsCallbacks();
                Exec(entry);
            }
        }

        void OnDestroy()
        {
            foreach (Entry entry in order_.ToArray())
                foreach (Handlers h in entry.handlers.ToArray())
                    if (h.loadRaised && h.unload != null) h.unload(entry.movie);
            order_.Clear();
            movies_.Clear();
            if (lwf != null && destroyCallback_ != null) destroyCallback_(Self);
            if (rendererObject_ != null) Destroy(rendererObject_);
            rendererObject_ = null;
            lwf = null;
        }

        void Exec(Entry entry)
        {
            Movie movie = entry.movie;
            if (movie.Step())
                foreach (Handlers h in entry.handlers.ToArray())
                    if (h.loadRaised && h.enterFrame != null) h.enterFrame(movie);
            foreach (Handlers h in entry.handlers.ToArray())
            {
                if (!h.loadRaised) continue;
                if (h.update != null) h.update(movie);
                if (h.render != null) h.render(movie);
                if (h.postRender != null) h.postRender(movie);
            }
        }

        Entry GetEntry(string instanceName)
        {
            string key = instanceName ?? "";
            if (!movies_.TryGetValue(key, out Entry entry))
            {
                entry = new Entry { movie = new Movie(key) };
                movies_.Add(key, entry);
                order_.Add(entry);
            }
            return entry;
        }

        GameObject MakeRendererObject(string name)
        {
            var child = new GameObject(name);
            bool ui = rendererType == RendererType.Canvas || rendererType == RendererType.CanvasRenderer ||
                      rendererType == RendererType.UIVertex || rendererType == RendererType.UIVertexRenderer;
            if (ui) child.AddComponent<RectTransform>();
            child.transform.SetParent(transform, false);
            child.transform.SetAsFirstSibling();
            if (ui) child.AddComponent<UIVertexRenderer.UIVertexComponent>();
            else child.AddComponent<MeshRenderer>();
            ApplySorting(child);
            return child;
        }

        void ApplySorting() { ApplySorting(rendererObject_); }

        void ApplySorting(GameObject child)
        {
            if (child == null) return;
            MeshRenderer renderer = child.GetComponent<MeshRenderer>();
            if (renderer == null) return;
            renderer.sortingLayerName = sortingLayerName_;
            renderer.sortingOrder = sortingOrder_;
        }

        global::LWFObject Self { get { return (global::LWFObject)this; } }
    }
}

/// The LWF component as the client names it (see the top of this file).
public class LWFObject : LWF.LWFObject
{
}
