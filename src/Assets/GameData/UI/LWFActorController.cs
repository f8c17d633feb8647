/*
 * Drives an on-stage actor built from LWF animations. LoadActor resets the object from an
 * ActorData, creates its persistent animations and nameplate, and places it at Home. Awake
 * registers the actions as coroutine factories, and DoAction runs one at a time, stopping the
 * previous one through the shared ActionCoroutine field. The walk actions move the transform
 * between positions stored in ActorData, while PlayAnimation switches which single animation is
 * visible, creating non-persistent ones on demand and destroying them when another plays. Sorting
 * orders come from the Sorting array indexed by seat, which a subclass must fill before anything
 * is created, or from fixed constants near the center.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LWFActorController : UIController
{
    /// <summary>
    /// Handle of the action coroutine DoAction last started; DoAction stops it before starting
    /// another, and the walk actions set it back to null when they finish.
    /// </summary>
    protected Coroutine ActionCoroutine;
    /// <summary>
    /// Live animation objects by key. Persistent ones are made in LoadActor and kept; the rest are
    /// created by PlayAnimation and removed when a different animation plays.
    /// </summary>
    protected Dictionary<ActorAnimation, LWFLoader> animationObjects = new Dictionary<ActorAnimation, LWFLoader>();
    /// <summary>
    /// Action coroutine factories filled in Awake; each receives the duration that DoAction passes
    /// in.
    /// </summary>
    protected Dictionary<ActorAction, System.Func<float, IEnumerator>> actions = new Dictionary<ActorAction, System.Func<float, IEnumerator>>();
    public ActorAnimation DefaultAnimation;
    public SalemLWF lwf;
    protected ActorAnimation CurrentAnimation;
    /// <summary>
    /// Sorting orders indexed by ActorData.Position. It is not assigned here, so a subclass must
    /// assign it (PetController does so in Awake) before GetAnimation or CreateNameplate reads it.
    /// </summary>
    protected int[] Sorting;
    /// <summary>
    /// Nameplate cloned from NameLabel. It stays null until a non-empty name is set, and LoadActor
    /// resets it to null.
    /// </summary>
    protected TextMeshPro NameObject;
    public ActorData ActorData;
    public TextMeshPro NameLabel;
    private string name_;
    /// <summary>
    /// Setting the name updates the existing nameplate's text, or builds the nameplate the first
    /// time.
    /// </summary>
    public string Name
    {
        get { return name_; }
        set
        {
            name_ = value;
            if (NameObject != null)
            {
                NameObject.SetText(name_);
            }
            else
            {
                CreateNameplate(name_);
            }
        }
    }
    /// <summary>
    /// Fixed sorting orders used near the center. An executing character draws at 1000 and a pet at
    /// 925, and the character's nameplate uses 1001 so it stays above the body. Walks from seat 0
    /// use 470 for a character and 461 for a pet.
    /// </summary>
    const int CHAR_EXECUTE_SORT = 1000;
    const int PET_EXECUTE_SORT = CHAR_EXECUTE_SORT - 75;
    const int CHAR_POS_0_PERP_WALK_SORT = 450 + 20;
    const int PET_POS_0_PERP_WALK_SORT = CHAR_POS_0_PERP_WALK_SORT - 9;

    protected virtual void Awake()
    {
        // Registers each action DoAction can run; DoAction logs any key that is missing here as
        // not found.
        actions.Add(ActorAction.WalkFromHouse, WalkFromHouse);
        actions.Add(ActorAction.WalkToHouse, WalkToHouse);
        actions.Add(ActorAction.WalkFromCenter, WalkFromCenter);
        actions.Add(ActorAction.WalkToCenter, WalkToCenter);
        actions.Add(ActorAction.Execute, Execute);
        actions.Add(ActorAction.ShowCorpse, ShowCorpse);
        actions.Add(ActorAction.ExecuteIdle, ExecuteIdle);
    }

    /// <summary>
    /// Rebuilds the actor for new data. Everything under this transform is destroyed first,
    /// including the old animations and the nameplate.
    /// </summary>
    public void LoadActor(ActorData actorData)
    {
        ActorData = actorData;
        animationObjects.Clear();
        foreach (Transform child in gameObject.transform)
        {
            // Unity defers Destroy to the end of the frame, but the dictionary and NameObject are
            // reset now, so nothing below reuses the old objects.
            Destroy(child.gameObject);
        }
        NameObject = null;
        // Only persistent animations are created up front; the others wait for PlayAnimation.
        foreach (var kvp in ActorData.Animations)
        {
            if (kvp.Value.Persistent)
            {
                animationObjects.Add(kvp.Key, GetAnimation(kvp.Value));
            }
        }
        // An empty name leaves the actor without a nameplate.
        if (!string.IsNullOrEmpty(actorData.Name))
        {
            Name = actorData.Name;
        }
        // Each load puts the actor back at its Home position.
        gameObject.transform.localPosition = actorData.Positions[ActorPositions.Home];
    }

    /// <summary>
    /// Clones the NameLabel prefab as a child, inactive until SetVisible shows it. Its SortingGroup
    /// is ordered like the actor's seat, so the prefab must carry a SortingGroup component.
    /// </summary>
    protected void CreateNameplate(string name)
    {
        if(NameLabel != null)
        {
            {
                if (NameObject != null)
                {
                    Destroy(NameObject);
                }
                NameObject = Instantiate(NameLabel);
                NameObject.SetText(name);
                NameObject.rectTransform.SetParent(transform, false);
                NameObject.gameObject.SetActive(false);
                NameObject.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = Sorting[ActorData.Position];
            }
        }
        else
        {
            Debug.LogWarning("Actor has name but no NameLabel Prefab assigned");
        }
    }

    /// <summary>
    /// Creates a hidden child object with an LWFLoader for one animation. Scale is given in
    /// percent: a Scale of (100, 50) gives a local scale of (1, 0.5, 1).
    /// </summary>
    protected LWFLoader GetAnimation(ActorAnimationData data, int? sortingOrder = null)
    {
        GameObject animation = new GameObject(data.FileName);
        animation.transform.parent = gameObject.transform;
        animation.transform.localPosition = Vector3.zero;
        animation.transform.localScale = new Vector3(data.Scale.x * 0.01f, data.Scale.y * 0.01f, 1.0f);

        LWFLoader loader = animation.AddComponent<LWFLoader>();
        loader.Load(data.FileName, LWFObject.RendererType.TRIANGLE);
        loader.LWF.Visible = false;
        // Frame range, looping and sorting are applied only once the load promise resolves.
        // Without an explicit sortingOrder, the seat's entry in Sorting is used.
        loader.GetPromise().Then(() => {
            loader.LWF.StartFrame = data.StartFrame;
            loader.LWF.EndFrame = data.EndFrame;
            loader.LWF.Looping = data.Looping;
            loader.LWF.LoopTo = data.LoopTo;
            loader.LWF.sortingLayerName = "CharHousePet";
            loader.LWF.sortingOrder = sortingOrder != null ? (int)sortingOrder : Sorting[ActorData.Position];
        });

        return loader;
    }

    /// <summary>
    /// Makes anim the only visible animation and starts it, creating it if absent. A non-persistent
    /// animation lives only while it is current: the next call with a different key destroys it.
    /// </summary>
    public void PlayAnimation(ActorAnimation anim, int? sorting = null)
    {
        CurrentAnimation = anim;

        if (!animationObjects.ContainsKey(anim))
        {
            animationObjects.Add(anim, GetAnimation(ActorData.Animations[anim], sorting));
        }

        // Applies an explicit sorting at once, so an animation that already exists picks it up
        // too; a newly created one also gets it when its load completes.
        if (sorting != null && animationObjects.ContainsKey(anim))
        {
            animationObjects[anim].LWF.sortingOrder = (int)sorting;
        }
        // Iterates over a copy of the keys because entries are removed inside the loop.
        var keys = new List<ActorAnimation>(animationObjects.Keys);

        foreach (ActorAnimation k in keys)
        {
            animationObjects[k].LWF.Visible = k == anim;
            if (animationObjects[k].LWF.Visible)
            {
                animationObjects[k].LWF.Play();
            }
            if (k != anim && !ActorData.Animations[k].Persistent)
            {
                Destroy(animationObjects[k].gameObject);
                animationObjects.Remove(k);
            }
        }

    }

    /// <summary>
    /// Builds the Execute animation ahead of time, hidden and with seat sorting, so Execute can
    /// reuse it instead of creating it then. Any other key is ignored.
    /// </summary>
    public void PreloadExecutionAnimation(ActorAnimation anim)
    {
        if (!animationObjects.ContainsKey(anim) && anim == ActorAnimation.Execute)
        {
            animationObjects.Add(anim, GetAnimation(ActorData.Animations[anim]));
        }
    }

    /// <summary>
    /// Destroys every animation not marked Persistent, including the current one if it is
    /// non-persistent.
    /// </summary>
    public void DestroyNonpersistentAnimations()
    {
        var keys = new List<ActorAnimation>(animationObjects.Keys);
        
        foreach (ActorAnimation k in keys)
        {
            if (!ActorData.Animations[k].Persistent)
            {
                Destroy(animationObjects[k].gameObject);
                animationObjects.Remove(k);
            }
        }
    }

    /// <summary>
    /// Shows or hides the nameplate, and shows at most the current animation; the others are always
    /// hidden.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if(NameObject != null)
        {
            NameObject.gameObject.SetActive(visible);
        }
        if(animationObjects != null)
        {
            foreach (KeyValuePair<ActorAnimation, LWFLoader> entry in animationObjects)
            {
                
                // Entries are checked for null because an animation object may already have been
                // destroyed.
                if(entry.Value != null && entry.Value.LWF != null)
                {
                    entry.Value.LWF.Visible = visible && entry.Key == CurrentAnimation;
                }
            }
        }
    }

    /// <summary>
    /// Hides every animation but shows the nameplate.
    /// </summary>
    public void SetInvisibleLeaveNameTagVisible()
    {
        if (NameObject != null)
        {
            NameObject.gameObject.SetActive(true);
        }
        if (animationObjects != null)
        {
            foreach (KeyValuePair<ActorAnimation, LWFLoader> entry in animationObjects)
            {
                if (entry.Value != null && entry.Value.LWF != null)
                {
                    entry.Value.LWF.Visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Moves the actor in local space over duration seconds by elapsed fraction: with a duration of
    /// 2 and 0.5 s elapsed, the factor is 0.25. A zero or negative duration skips the loop, and the
    /// final assignment lands exactly on toPosition even if the last frame overshoots.
    /// </summary>
    public IEnumerator MoveActor(Vector3 fromPosition, Vector3 toPosition, float duration)
    {
        float totalTime = duration;
        float timeRemaining = duration;

        while (timeRemaining > 0)
        {
            Vector3 position = Vector3.Lerp(fromPosition, toPosition, 1 - (timeRemaining / totalTime));
            gameObject.transform.localPosition = position;

            yield return null;
            timeRemaining -= Time.deltaTime;
        }
        gameObject.transform.localPosition = toPosition;
    }

    public void SetActorPosition(Vector3 position)
    {
        gameObject.transform.localPosition = position;
    }

    /// <summary>
    /// Hides only the current animation, leaving the nameplate and the other animations as they
    /// are.
    /// </summary>
    public void HideActor()
    {
        if (animationObjects != null)
        {
            foreach (KeyValuePair<ActorAnimation, LWFLoader> entry in animationObjects)
            {
                if(entry.Key == CurrentAnimation)
                {
                    if (entry.Value != null && entry.Value.LWF != null)
                    {
                        entry.Value.LWF.Visible = false;
                    }
                }

            }
        }
    }
    /// <summary>
    /// Shows the actor, then replaces any running action with the requested one, so at most one
    /// action coroutine is tracked in ActionCoroutine. Failures are logged rather than thrown.
    /// </summary>
    public void DoAction(ActorAction action, float duration = 0f)
    {
        
        SetVisible(true);
        if (actions != null)
        {
            try 
            {
                if (actions.ContainsKey(action))
                {
                    try
                    {
                        if (ActionCoroutine != null)
                        {
                            StopCoroutine(ActionCoroutine);
                        }
                    }

                    catch (System.Exception e)
                    {
                        Debug.LogErrorFormat("Attempted to run action '{0}' but exception occurred while trying to StopCoroutine(ActionCoroutine). Exception: {1}", action, e.Message);
                    }

                    try
                    {
                        if (actions[action] != null)
                        {
                            ActionCoroutine = StartCoroutine(actions[action](duration));
                        }
                    }

                    catch (System.Exception e)
                    {
                        Debug.LogErrorFormat("Attempted to run action '{0}' but exception occurred while trying to run ActionCoroutine. Exception: {1}", action, e.Message);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Attempted to run action '{0}' but action key was not found in actions.", action);
                }
            }

            catch (System.Exception e)
            {
                Debug.LogErrorFormat("Attempted to run action '{0}' but exception occurred in actions.ContainsKey. Exception: {1}", action, e.Message);
            }
            
        }
        else
        {
            Debug.LogErrorFormat("Attempted to run action '{0}' but actions dictionary is undefined.", action);
        }
    }

    /// <summary>
    /// Walks from Home to Town playing WalkingForward, then idles there.
    /// </summary>
    protected IEnumerator WalkFromHouse(float duration)
    {
        SetVisible(true);
        PlayAnimation(ActorAnimation.WalkingForward);
        Vector3 fromPosition = ActorData.Positions[ActorPositions.Home];
        Vector3 toPosition = ActorData.Positions[ActorPositions.Town];

        yield return MoveActor(fromPosition, toPosition, duration);

        PlayAnimation(ActorAnimation.Idle);

        ActionCoroutine = null;
    }
    /// <summary>
    /// Walks back from Town to Home and ends hidden, nameplate included.
    /// </summary>
    protected IEnumerator WalkToHouse(float duration)
    {
        SetVisible(true);
        PlayAnimation(ActorAnimation.WalkingBackward);
        Vector3 fromPosition = ActorData.Positions[ActorPositions.Town];
        Vector3 toPosition = ActorData.Positions[ActorPositions.Home];
        yield return MoveActor(fromPosition, toPosition, duration);

        PlayAnimation(ActorAnimation.Idle);
        SetVisible(false);

        ActionCoroutine = null;
    }

    /// <summary>
    /// Walks from Town to Center. Seat 0 uses the fixed walk sorting orders instead of its Sorting
    /// entry, and a character's nameplate is raised to 1001 for the walk.
    /// </summary>
    protected IEnumerator WalkToCenter(float duration)
    {
        
        SetVisible(true);

        if (ActorData.Position == 0)
        {
            if(ActorData is CharacterData)
            {
                PlayAnimation(ActorAnimation.WalkingForward, CHAR_POS_0_PERP_WALK_SORT);
            }
            else if (ActorData is PetData)
            {
                PlayAnimation(ActorAnimation.WalkingForward, PET_POS_0_PERP_WALK_SORT);
            }
        } else
        {
            PlayAnimation(ActorAnimation.WalkingForward);
        }
        if (ActorData is CharacterData && NameObject != null)
        {
            NameObject.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = CHAR_EXECUTE_SORT + 1;
        }
        Vector3 fromPosition = ActorData.Positions[ActorPositions.Town];
        Vector3 toPosition = ActorData.Positions[ActorPositions.Center];

        yield return MoveActor(fromPosition, toPosition, duration);

        // At the center the actor faces front at the execution sorting. Execute is preloaded after
        // FrontIdle plays, so that PlayAnimation call cannot destroy it.
        if (ActorData is CharacterData)
        {
            PlayAnimation(ActorAnimation.FrontIdle, CHAR_EXECUTE_SORT);
            if (NameObject != null)
            {
                NameObject.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = CHAR_EXECUTE_SORT + 1;
            }
        }
        else if (ActorData is PetData)
        {
            PlayAnimation(ActorAnimation.FrontIdle, PET_EXECUTE_SORT);
        }

        ActionCoroutine = null;
        PreloadExecutionAnimation(ActorAnimation.Execute);
    }

    /// <summary>
    /// Reverses WalkToCenter; once the actor is back in Town, a character's nameplate returns to
    /// its seat sorting.
    /// </summary>
    protected IEnumerator WalkFromCenter(float duration)
    {
        if (ActorData.Position == 0)
        {
            if (ActorData is CharacterData)
            {
                PlayAnimation(ActorAnimation.WalkingBackward, CHAR_POS_0_PERP_WALK_SORT);
            }
            else if (ActorData is PetData)
            {
                PlayAnimation(ActorAnimation.WalkingBackward, PET_POS_0_PERP_WALK_SORT);
            }
        }
        else
        {
            PlayAnimation(ActorAnimation.WalkingBackward);
        }
        Vector3 fromPosition = ActorData.Positions[ActorPositions.Center];
        Vector3 toPosition = ActorData.Positions[ActorPositions.Town];

        yield return MoveActor(fromPosition, toPosition, duration);
        if (ActorData is CharacterData && NameObject != null)
        {
            NameObject.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = Sorting[ActorData.Position];
        }
        PlayAnimation(ActorAnimation.Idle);

        ActionCoroutine = null;
    }
    /// <summary>
    /// Switches to the Execute animation at the execution sorting and snaps to the Hanging
    /// position. For characters it also stops the music and plays the death sound. It finishes
    /// after one frame.
    /// </summary>
    public IEnumerator Execute(float duration)
    {
        if(ActorData is CharacterData)
        {
            PlayAnimation(ActorAnimation.Execute, CHAR_EXECUTE_SORT);
        }
        else if(ActorData is PetData)
        {
            PlayAnimation(ActorAnimation.Execute, PET_EXECUTE_SORT);
        }

        Vector3 position = ActorData.Positions[ActorPositions.Hanging];
        SetActorPosition(position);

        if (ActorData is CharacterData)
        {
            StopMusic(null);
            PlaySound(ActorData.DeathAnimationSound);
        }

        yield return null;
    }

    /// <summary>
    /// Puts the actor in the front idle pose at the Hanging position with execution sorting,
    /// without the sound that Execute plays.
    /// </summary>
    public IEnumerator ExecuteIdle(float duration)
    {
        if (ActorData is CharacterData)
        {
            PlayAnimation(ActorAnimation.FrontIdle, CHAR_EXECUTE_SORT);
            if (NameObject != null)
            {
                NameObject.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = CHAR_EXECUTE_SORT + 1;
            }
        }
        else if (ActorData is PetData)
        {
            PlayAnimation(ActorAnimation.FrontIdle, PET_EXECUTE_SORT);
        }

        Vector3 position = ActorData.Positions[ActorPositions.Hanging];
        SetActorPosition(position);
        
        yield return null;
    }

    /// <summary>
    /// Places the actor at its Dead position in world space and plays the Dead animation.
    /// </summary>
    public IEnumerator ShowCorpse(float duration)
    {
        gameObject.transform.position = ActorData.Positions[ActorPositions.Dead];
        PlayAnimation(ActorAnimation.Dead);

        yield return null;
    }

    /// <summary>
    /// Places the actor in Town in world space and plays Idle. It is not registered in actions, so
    /// DoAction cannot start it.
    /// </summary>
    public IEnumerable Idle(float duration = -1f)
    {
        gameObject.transform.position = ActorData.Positions[ActorPositions.Town];
        PlayAnimation(ActorAnimation.Idle);

        yield return null;
    }

    /// <summary>
    /// Fades the nameplate's alpha to value over duration seconds.
    /// </summary>
    public void FadeNameTo(float value, float duration)
    {
        StartCoroutine(FadeTextTo(NameObject, duration, value));
    }

    /// <summary>
    /// Moves alpha from its starting value by elapsed fraction. The loop tests the fraction from
    /// before the frame's decrement, so the last frame sets exactly to. With a duration of 1 and
    /// 0.5 s frames, alpha goes to 0, then halfway, then the target.
    /// </summary>
    public IEnumerator FadeTextTo(TextMeshPro text, float duration, float to)
    {
        if(NameObject != null)
        {
            float startValue = NameObject.alpha;
            float progress = 0; //This float will serve as the 3rd parameter of the lerp function.
            var durationRemaining = duration;
            while (progress < 1)
            {
                progress = 1 - (durationRemaining / duration);
                text.alpha = Mathf.Lerp(startValue, to, progress);
                yield return null;
                durationRemaining -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Interpolates the sprite's color toward the same color with the given alpha over duration
    /// seconds, using the elapsed fraction as MoveActor does.
    /// </summary>
    public IEnumerator FadeSpriteTo(SpriteRenderer sprite, float alpha, float duration)
    {
        float totalTime = duration;
        float timeRemaining = duration;
        var fromColor = sprite.color;
        var toColor = sprite.color;
        toColor.a = alpha;

        while (timeRemaining > 0)
        {
            var progress = 1 - (timeRemaining / totalTime);
            Color fadeValue = Color.Lerp(fromColor, toColor, progress);
            sprite.color = fadeValue;

            yield return null;
            timeRemaining -= Time.deltaTime;
        }
    }
}
