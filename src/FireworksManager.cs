/*
 * Runs a small sprite particle system for fireworks. Play starts a coroutine on SpriteManager's
 * instance that, after a one-second wait, launches rockets from up to about 30 units of the squads
 * returned for group 0, in three rounds. Each launch goes through AddShoot, which builds a
 * Particle with a sprite in the "Fireworks" batch and appends it to m_particles. Update must be
 * called every frame: it moves and fades the sprites, makes trail puffs and the burst when a
 * rocket expires, and removes dead particles. Initialize must run before Play, because AddShoot
 * returns null without the sprite batch, and Stop clears that batch again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireWorksManager
{
    /// <summary>
    /// Set by Initialize and cleared by Stop.
    /// </summary>
    public static FireWorksManager Instance;
    /// <summary>
    /// Live particles of every type; AddShoot appends them and Update removes them once LifeTime
    /// drops below zero.
    /// </summary>
    private List<Particle> m_particles = new List<Particle>();
    private SpriteBatchInfos m_spriteBatchInfos;
    /// <summary>
    /// ThrowFireworks checks this for each unit, so Stop halts further launches even in the middle
    /// of a round.
    /// </summary>
    private bool m_canThrowFireworks = true;
    
    
    public FireWorksManager()
    {
        
    }
    
    
    /// <summary>
    /// Creates the sprite batch that every later AddShoot draws into.
    /// </summary>
    public void Initialize()
    {
        Instance = this;
        m_spriteBatchInfos = SpriteManager.Instance.CreateSpriteBatch("Fireworks");
    }
    
    
    /// <summary>
    /// Particle types as used below: 0 is a launched rocket, 1 a trail puff it drops, 2 the flash
    /// of its burst and 3 a spark. The loop runs backwards so RemoveAt(i) never shifts an entry
    /// that is still to be visited. Particles that AddShoot adds during the loop land after index
    /// i, so they are first updated on the next frame.
    /// </summary>
    public void Update()
    {
        for (int i = m_particles.Count - 1; i >= 0; --i)
        {
            Particle pa = m_particles[i];
            // Velocity takes the acceleration first, then the sprite moves by the new velocity. A
            // rocket starts at 30 upward with an acceleration of -23, so it has slowed to about
            // -13.7 when its 1.9 s life ends.
            pa.Velocity += (pa.Acceleration * Time.deltaTime);
            
            if (pa.Sprite != null)
                pa.Sprite.SetPosition(pa.Sprite.offset + (pa.Velocity * Time.deltaTime));
            
            
            pa.LifeTime -= Time.deltaTime;
            
            // Particles fade through alpha only. A rocket reaches zero at the end of its life,
            // while types 1 and 3 scale LifeTime by 4: a puff with 0.5 s left gets alpha 2 and a
            // spark with 0.1 s left gets 0.4.
            if( pa.Type == 0)
            {
                pa.Sprite.SetColor(new Color(0,0,0, pa.LifeTime));
            }
            else if (pa.Type == 3)
            {
                pa.Sprite.SetColor(new Color(0,0,0, pa.LifeTime * 4));
            }
            else if (pa.Type == 1 && pa.Sprite != null)
            {
                pa.Sprite.SetColor(new Color(0,0,0, pa.LifeTime * 4));
            }
            
            pa.StepTimer -= Time.deltaTime;
            
            // A rocket drops up to three trail puffs, one each time StepTimer runs out. The first
            // comes after the 0.25–0.35 s set in AddShoot and the next two follow 0.15–0.2 s
            // apart. Step 3 matches no branch, so no further puffs follow.
            if (pa.Type == 0)
            {
                if (pa.StepTimer < 0)
                {
                    if (pa.Step == 0)
                    {
                        pa.Step = 1;
                        pa.StepTimer = Random.Range(0.15f, 0.2f);
                        // A speed of -5 along Vector3.up makes the puff drift downward from the
                        // rocket for 0.5 s.
                        AddShoot(pa.Sprite.offset, Vector3.up, -5, 0, 0.5f, 1, 1);
                    }
                    else if (pa.Step == 1)
                    {
                        pa.Step = 2;
                        pa.StepTimer = Random.Range(0.15f, 0.2f);
                        AddShoot(pa.Sprite.offset, Vector3.up, -5, 0, 0.5f, 1, 1);
                    }
                    else if (pa.Step == 2)
                    {
                        pa.Step = 3;
                        pa.StepTimer = Random.Range(0.15f, 0.2f);
                        AddShoot(pa.Sprite.offset, Vector3.up, -5, 0, 0.5f, 1, 1);
                    }
                }
                
                // When the rocket expires it bursts into one flash, slightly offset and drawn on
                // layer 100000, and then 100 to 129 sparks, because the int Random.Range excludes
                // its maximum.
                if (pa.LifeTime < 0)
                {
                    Particle explode = AddShoot(pa.Sprite.offset + new Vector3(-0.5f, 1, 0.5f), Vector3.up, -0.25f, 0, 0.25f, 2, 2);
                    // AddShoot returns null only when there is no sprite batch; continue then also
                    // skips the removal below for this rocket.
                    if (explode == null) continue;
                    explode.Sprite.SetDrawLayer(100000);
                    
                    int explSize = Random.Range(100, 130);
                    for (int j = 0; j < explSize; ++j)
                    {
                        // The angle covers a full turn in radians, and each direction lies in the
                        // camera's up/right plane, so the burst shows as a circle on screen.
                        float angle = Random.Range(0f, 6.2831855f);
                        
                        Vector3 dir = Camera.main.transform.up * Mathf.Sin(angle) + Camera.main.transform.right * Mathf.Cos(angle);
                        dir.Normalize();
                        
                        Particle p = AddShoot(pa.Sprite.offset, dir, Random.Range(20, 30), Random.Range(-20, -30), Random.Range(0.6f, 0.9f), Random.Range(2, 6), 3);
                        if (p == null) continue;
                        // Converts (angle - π/2) to degrees so each spark sprite points along its
                        // direction; an angle of π/2, straight up on screen, gives 0°.
                        p.Sprite.SetRotation((angle - 1.5707964f) * 57.29578f);
                    }
                }
            }
            
            // The flash lives 0.25 s. Its size grows from 2 at spawn to 8.25 at expiry, and ti
            // runs from 0 to 1, so its grey brightens to white while its alpha, sin(ti·π)·0.5,
            // peaks at 0.5 when LifeTime is 0.125.
            if (pa.Type == 2)
            {
                float s = 2f + (0.25f - pa.LifeTime) * 25f;
                if (pa.Sprite != null)
                    pa.Sprite.SetSizeXY(s, s);
                
                float ti = 1 - 4 * pa.LifeTime;
                
                if (pa.Sprite != null)
                    pa.Sprite.SetColor(new Color(ti, ti, ti, Mathf.Sin(ti * 3.1415927f) * 0.5f));
            }

            // A dead particle's sprite is removed from the batch before the particle leaves the
            // list, unless Stop has already cleared the batch.
            if (pa.LifeTime < 0)
            {
                if (m_spriteBatchInfos != null && pa != null)
                    m_spriteBatchInfos.SpriteBatch.RemoveSprite(pa.Sprite);

                m_particles.RemoveAt(i);
            }
        }
    }
    
    
    
    /// <summary>
    /// Every call plays the shot sound, including calls for puffs and sparks. Type 2 and type 3
    /// each get their own image and every other type gets the first one; only type 0 uses
    /// StepTimer.
    /// </summary>
    private Particle AddShoot(Vector3 position, Vector3 direction, float speed, float acceleration, float lifeTime, float size, int type = 0)
    {
        if (m_spriteBatchInfos == null) return null;
        
        AudioController.Play("Misc_Fireworks_Shot_Rnd");
        
        Particle pa = new Particle(position);
        pa.Velocity = direction * speed;
        pa.Acceleration = direction * acceleration;
        pa.LifeTime = lifeTime;
        pa.StartFade = 0.5f;
        pa.StepTimer = Random.Range(0.25f, 0.35f);
        pa.Type = type;
        m_particles.Add(pa);
        
        pa.Sprite = 
            (type == 2) ? 
                m_spriteBatchInfos.AddSprite(size, size, "Fireworks_0002", position) : 
            (type == 3) ?
                m_spriteBatchInfos.AddSprite(size, size, "Fireworks_0003", position) :
                m_spriteBatchInfos.AddSprite(size, size, "Fireworks_0001", position);
            
        m_spriteBatchInfos.SpriteBatch.UpdateBounds();
        
        return pa;
    }
    
    
    /// <summary>
    /// The coroutine runs on SpriteManager's MonoBehaviour because this class is not one.
    /// </summary>
    public void Play()
    {
        m_canThrowFireworks = true;
        SpriteManager.Instance.StartCoroutine(ThrowFireworks());
    }

    /// <summary>
    /// Stops the coroutine by name and clears the flag and the batch, so AddShoot spawns nothing
    /// after this.
    /// </summary>
    public void Stop()
    {
        SpriteManager.Instance.StopCoroutine("ThrowFireworks");
        m_canThrowFireworks = false;
        Instance = null;
        m_spriteBatchInfos = null;
    }
    
    IEnumerator ThrowFireworks()
    {
        yield return new WaitForSeconds(1.0f);
        
        // Collects every unit of every squad returned for group 0, then sorts them by Unit's own
        // ordering.
        List<Unit> units = new List<Unit>();
        
        foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
	    {
            foreach (Unit unit in squad.Units)
                units.Add(unit);
	    }
        
        units.Sort();
        
        // Thins the list toward 30 by deleting entries at a fixed spacing, working from the end.
        // For 40 units, countToRemove is 10 and removeStep is 40 / 11 = 3 by integer division.
        // Since localStep must exceed 3, indices 35, 31, …, 3 are deleted, nine in all, which
        // leaves 31 units.
        if (units.Count > 30)
        {
            int countToRemove = units.Count - 30;
            float removeStep = (units.Count / (countToRemove + 1));
            
            int localStep = 0;
            for (int j = (units.Count - 1); j > 0; --j)
            {
                if (localStep > removeStep)
                {
                    units.RemoveAt(j);
                    localStep = 0;
                }
                
                ++localStep;
            }
        }
        
        // Each round visits the same units: an active launch fires a rocket from the unit, adds a
        // panic wave animation to it and waits 0 to 0.4 s.
        for (int i = 0; i < 3; ++i)
        {
            foreach (Unit unit in units)
            {
                if (m_canThrowFireworks)
                {
                    AddShoot(unit.Position, Vector3.up, 30, -23, 1.9f, 2.5f);
                    unit.Animations.Add(new UnitAnimationWave("panic", 0.3f, 0.6f, 10f, 0, 0.75f));
                    yield return new WaitForSeconds(Random.Range((float)0, (float)0.4));
                }
            }
            // Integer arguments pick the int overload, whose maximum is exclusive, so this pause
            // is always 1 second.
            yield return new WaitForSeconds(Random.Range(1, 2));
        }
    }
}

/// <summary>
/// Plain data for one firework piece; FireWorksManager does all of the updating.
/// </summary>
class Particle
{
    public Vector3 Velocity;
    public Vector3 Acceleration;
    public Sprite Sprite;
    public float LifeTime;
    public float StartFade;
    public int Type;
    /// <summary>
    /// Number of trail puffs a rocket has emitted, from 0 to 3.
    /// </summary>
    public int Step;
    /// <summary>
    /// Countdown in seconds to the rocket's next step.
    /// </summary>
    public float StepTimer;
    
    private Vector3 m_startPosition;
    
    public Particle(Vector3 position)
    {
        m_startPosition = position;
    }
}
