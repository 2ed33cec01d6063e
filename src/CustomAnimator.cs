/*
 * Drives frame-by-frame sprite animation for a player's SpriteRenderer or UI Image from the
 * animation and skin lists in the character's playerVisualsData. PlayAnimation either switches at
 * once or, while a looping animation with frames after its loop section is playing, queues the
 * request. In that case UpdateAnimation jumps to the loop end, plays the remaining frames and then
 * calls EndLoopPlayAnimation to swap. Each Update turns the elapsed time into a frame index and
 * writes the matching sprite of the chosen skin.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frames count from initialFrame, and loopFrom and loopTo are frame offsets within duration; a
/// loopTo of 0 loops over the whole duration.
/// </summary>
[System.Serializable]
public class CustomAnimation
{
    public string name;
    public int initialFrame;
    public int duration;
    public float fps;

    [Header("Loop settings")]
    public bool loop;
    public int loopFrom;
    public int loopTo;
}

[System.Serializable]
public class PlayerSkin
{
    public Sprite[] sprites;
}

public class CustomAnimator : MonoBehaviour
{
    public PlayerCharacter character;
    public int frame;
    private float frameTimer;

    public CustomAnimation currentAnimation;
    
    private string nextAnimation;
    
    private int skin;

    private SpriteRenderer sr;
    private Image img;
    private float playSpeed = 1;
    
    void Start()
    {
        if (TryGetComponent(out SpriteRenderer s))
            sr = s;
        else if (TryGetComponent(out Image i))
            img = i;
        if (transform.parent != null && transform.parent.TryGetComponent(out SoccerPlayer sp))
        {
            character = sp.character;
            PlayAnimation("Idle");
        }
    }
    
    public void PlayAnimation(string newAnimation)
    {
        // Asking again for the playing or already queued animation returns early without resetting
        // frameTimer, so calling this every frame does not restart the animation.
        if (currentAnimation != null && newAnimation == currentAnimation.name || nextAnimation == newAnimation)
        {
            return;
        }
        if (currentAnimation != null && currentAnimation.loop && currentAnimation.loopTo > 0 && currentAnimation.duration > currentAnimation.loopTo)
        {
            nextAnimation = newAnimation;
            return;
        }
        // The first animation with a matching name wins, and an unknown name keeps the current
        // animation running.
        var list = character.playerVisualsData.playerAnimations.Where(x => x.name == newAnimation).ToArray();
        if (list.Length > 0)
        {
            currentAnimation = list[0];
            frameTimer = 0;
        }
    }

    public void EndLoopPlayAnimation()
    {
        var list = character.playerVisualsData.playerAnimations.Where(x => x.name == nextAnimation).ToArray();
        if (list.Length > 0)
        {
            currentAnimation = list[0];
            frameTimer = 0;
        }
        else
        {
            // A queued name that matches no animation falls back to the first entry of the list.
            currentAnimation = character.playerVisualsData.playerAnimations[0];
            frameTimer = 0;
        }
        nextAnimation = "";
    }

    public void SetSkin(int skin)
    {
        if (transform.parent != null && transform.parent.TryGetComponent(out SoccerPlayer scrPlayer))
        {
            character = scrPlayer.character;
        }
        this.skin = skin; // hay que separarlo porque no se alcanza a recibir el SoccerPlayer cuando en start llama a SetSkin
    }
    
    void Update()
    {
        if (currentAnimation != null)
            UpdateAnimation();
    }

    void UpdateAnimation() // esta función calcula qué frame se supone que se tiene que mostrar
    {
        // fps is clamped to 1..60, so 12 fps gives a frameTime of 1/12 s and a 6-frame animation
        // lasts 0.5 s.
        var frameTime = 1f / System.Math.Clamp(currentAnimation.fps, 1, 60);
        var duration = currentAnimation.duration * frameTime;
        bool nextAnimationDefined = nextAnimation is not null and not "";

        if (nextAnimationDefined)
        {
            // Jumping ahead to the loop end makes the frames after loopTo play right away instead
            // of finishing the current loop.
            var timeLimit = currentAnimation.loopTo * frameTime;
            if (frameTimer < timeLimit)
                frameTimer = timeLimit;
        }
        
        // The modulo binds before the addition, so the frame wraps within duration and then adds
        // initialFrame; duration 0 throws. A non-looping animation holds its last frame.
        frame = currentAnimation.initialFrame + (currentAnimation.loop ? (int)(frameTimer / frameTime) : System.Math.Min((int)(frameTimer / frameTime), currentAnimation.duration - 1)) % currentAnimation.duration;

        if (currentAnimation.loop)
        {
            // Sprites advance with scaled time and UI Images with unscaled time, so UI animation
            // keeps running when timeScale is 0.
            frameTimer += (sr != null ? Time.deltaTime : Time.unscaledDeltaTime);
            if (!nextAnimationDefined)
            {
                if (currentAnimation.loopTo > 0)
                    duration = currentAnimation.loopTo * frameTime;
                if (frameTimer >= duration)
                {
                    // With fps 10, loopFrom 2 and loopTo 6 the loop ends at 0.6 s, so a timer of
                    // 0.62 becomes 0.02 + 0.2 = 0.22 and offset 2 is shown again.
                    frameTimer %= duration;
                    frameTimer += currentAnimation.loopFrom * frameTime;
                }
            }
            else if (frameTimer > duration)
                EndLoopPlayAnimation();
        }
        else if (frameTimer < duration)
            frameTimer += (sr != null ? Time.deltaTime : Time.unscaledDeltaTime);

        if (sr != null)
            sr.sprite = character.playerVisualsData.playerSkins[skin].sprites[System.Math.Clamp(frame, 0, character.playerVisualsData.playerSkins[skin].sprites.Length - 1)];
        else if (img != null)
            img.sprite = character.playerVisualsData.playerSkins[skin].sprites[System.Math.Clamp(frame, 0, character.playerVisualsData.playerSkins[skin].sprites.Length - 1)];
    }
}
