/*
 * Turns touch input into gameplay actions once per frame. Update sends a fresh press to UI hit
 * tests first, and a hit consumes that press. After a merge or split, input is blocked for a short
 * rest period. Otherwise, while the game is playing and not paused, one finger selects squads,
 * targets enemies, draws movement lines or clicks to move, and two fingers split a lone squad or
 * merge two squads. Fields such as m_pressedWorldPosition, m_newSquadSelected and
 * m_lineMaxDistance carry data from a press to its release, so the press, hold and release
 * branches depend on each other. Initialize must run before Update because it creates the move
 * markers and looks up the UI camera.
 */
using TactileWars;
using System.Collections.Generic;
using System;
using UnityEngine;

class InputsGameplay
{
    /// <summary>
    /// None is normal handling; Splitting is entered after Split succeeds and is left only when the
    /// rest timer set by RestInputs runs out.
    /// </summary>
    public enum InputState
    {
        None,
        Splitting
    }
    public InputState CurrentInputState;
    /// <summary>
    /// Set by RestInputs together with m_restTimer (0.25 s); while set, Update counts the timer
    /// down and ignores gameplay input.
    /// </summary>
    private bool m_inputResting;
    private float m_restTimer;

    /// <summary>
    /// Gates HandleClick and the line-driven move on release; lines can still be drawn when this is
    /// false.
    /// </summary>
    public bool CanMove = true;
    public bool CanDrawLines = true;
    /// <summary>
    /// Off by default, so Split refuses every two-finger split until this is enabled.
    /// </summary>
    public bool CanDivide = false;
    private bool m_lastConsoleOpen;

    /// <summary>
    /// Holds two kinds of distance. In one-touch mode it is the farthest world distance from the
    /// press point during a drag, tested against 7 on release. In Splitting mode it is the widest
    /// on-screen gap between the two fingers, in pixels.
    /// </summary>
    private float m_lineMaxDistance;

    /// <summary>
    /// Two marker instances created in Initialize; the calls shown here pass index 0, and
    /// DisableMoveFeedback hides both.
    /// </summary>
    private readonly TargetScript[] m_feedbackMoves = new TargetScript[2];
    private const int NbMoveFeedbacks = 2;
    private Vector3 m_moveWorldOffset;
    private Vector3 m_pressedWorldPosition;
    /// <summary>
    /// True when the current press picked a different own squad than the current one; HandleClick
    /// then only selects instead of moving.
    /// </summary>
    private bool m_newSquadSelected;

    /// <summary>
    /// Filled by Split. m_squad0 and m_squad1 are the two halves, each matched to finger 0 or
    /// finger 1, and the closing pinch merges them back.
    /// </summary>
    private Vector3 m_splitWorldOffset0;
    private Vector3 m_splitWorldOffset1;
    private Squad m_squad0;
    private Squad m_squad1;
    /// <summary>
    /// Found by name in Initialize; when it is null, UpdateUI and CheckMedals skip their UI
    /// raycasts.
    /// </summary>
    private Camera m_cameraUI;

    float m_shieldTiming;

    /// <summary>
    /// Selection radius in world units. Callers square it because ClosestSquadAtPosition's out
    /// value is compared as a squared distance.
    /// </summary>
    float SimpleClickSelectionOffsetMax { get { return UI.Instance.SelectionSize; } }
    const float SelectionOffsetMax = 20;
    /// <summary>
    /// Spawns two move markers from the UI prefab, hides them, and caches the camera named
    /// "CameraUI". It must run before any SetMoveFeedback call.
    /// </summary>
    public void Initialize()
    {
        m_feedbackMoves[0] = (UnityEngine.Object.Instantiate(UI.Instance.TargetMove, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<TargetScript>();
        m_feedbackMoves[1] = (UnityEngine.Object.Instantiate(UI.Instance.TargetMove, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<TargetScript>();
        m_feedbackMoves[0].Disable();
        m_feedbackMoves[1].Disable();
        m_cameraUI = GameObject.Find("CameraUI").GetComponent<Camera>();
    }

    /// <summary>
    /// Order matters: UI hits come first, then the rest period, then gameplay. A press that hits UI
    /// is reset on InputScreen0 and ignored by gameplay for this frame.
    /// </summary>
    internal void Update()
    {
       
            if (UpdateUI())
            {
                InputsManager.Instance.InputScreen0.Reset();
                return;
            }
         

        // The timer is only checked here. Once it drops below zero, the state returns to None,
        // which ends a split gesture.
        if (m_inputResting)
        {
            m_restTimer -= Time.deltaTime;
            if (m_restTimer < 0)
            {
                m_inputResting = false;
                CurrentInputState = InputState.None;
            }
            else
            {
                return;
            }
        }

        if (ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing && !ClassicGameplay.Instance.GameplayPaused)
        {
            // A second finger must be held longer than 0.015 s before multi-touch handling runs.
            // Until then neither handler runs, so a quick second touch does not count as a single
            // touch.
            if (!InputsManager.Instance.InputScreen1.IsUsed)
            {
                UpdateOneTouch();
            }
            else if (InputsManager.Instance.InputScreen1.PressedTimer > 0.015)
            {
                UpdateMultiTouch();
            }
        }

    }

    /// <summary>
    /// Returns true when the press that started this frame hit a screen button, a world button, a
    /// prisoner, a piece or any collider seen by the UI camera. It returns false on frames without
    /// OnDown.
    /// </summary>
    private bool UpdateUI()
    {
        if (InputsManager.Instance.InputScreen0.OnDown)
        {
            List<TactileWars.Button> potentialTouchedButtons = new List<TactileWars.Button>();
            Vector3 position = InputsManager.Instance.InputScreen0.Position;
            float distanceButton = float.MaxValue;
            TactileWars.Button touchedButton = null;
            // Button offsets and radii are in pixels for a 1280-wide screen. On a 1920-wide screen
            // xCoeff is 1.5, so a radius of 40 becomes 60 pixels.
            float xCoeff = Screen.width / 1280.0f;
            foreach (var b in UI.Instance.ScreenButtons)
            {
                if (!b.Enabled)
                    continue;
                Vector3 buttonScreenPosition = Camera.main.WorldToScreenPoint(b.transform.position) + b.ButtonOffset * xCoeff;
     
                // Depth is dropped so only the 2D screen distance to the touch counts.
                buttonScreenPosition.z = 0;
                float distance = Vector3.Distance(position, buttonScreenPosition);
                if (distance < b.Radius * xCoeff)
                {
                    potentialTouchedButtons.Add(b);

                    // To replace the current pick, a button must have at least its priority and
                    // also be closer. For example, A (priority 1, distance 10) followed by B
                    // (priority 2, distance 20) keeps A.
                    if (touchedButton == null || b.Priority >= touchedButton.Priority)
                    {

                        if (distance < distanceButton)
                        {
                            distanceButton = distance;
                            touchedButton = b;
                        }
                    }

                }
            }


          
            //Check World button touch
            Vector3 position3D = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
            // World buttons are measured in world space against the touch's ground position. The
            // nearest enabled one wins regardless of priority, and all are skipped while gameplay
            // is paused.
            distanceButton = float.MaxValue;
            TactileWars.Button touchedButtonWorld = null;
            foreach (var b in UI.Instance.WorldButtons)
            {
             
                if (!b.Enabled || ClassicGameplay.Instance.GameplayPaused)
                    continue;

                float distance = Vector3.Distance(position3D, b.transform.position + b.ButtonOffset);
                if (distance < b.Radius)
                {
                    potentialTouchedButtons.Add(b);

                    if (distance < distanceButton)
                    {
                        distanceButton = distance;
                        touchedButtonWorld = b;
                    }
                }
            }


            // A screen button is preferred; a world button replaces it only when its priority is
            // strictly higher.
            TactileWars.Button didTouchButton = touchedButton != null ? touchedButton : touchedButtonWorld;
            if (didTouchButton != null && !ClassicGameplay.Instance.GameplayPaused)
            {
                if (touchedButtonWorld != null && touchedButtonWorld.Priority > didTouchButton.Priority)
                {
                    didTouchButton = touchedButtonWorld;
                }
                if (didTouchButton != null)
                {
                    didTouchButton.Execute();
                    // With ExecuteAllSame, every other button under the touch with the same
                    // runtime type also executes, whether it is a screen or a world button.
                    if (didTouchButton.ExecuteAllSame)
                    {
                        foreach (var potential in potentialTouchedButtons)
                        {
                            if (potential != didTouchButton && potential.GetType() == didTouchButton.GetType())
                            {
                                potential.Execute();
                            }
                        }
                    }
                    return true;
                }
            }

            if (CheckMedals())
            {
                return true;
            }

            // Any remaining collider under the UI camera also consumes the press, so touches on UI
            // frames do not reach gameplay.
            if (m_cameraUI != null)
            {
                Ray uiRay = m_cameraUI.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);

                RaycastHit hitFrame;
                if (Physics.Raycast(uiRay, out hitFrame))
                {

                    return true;
                }
            }
           
        }
        return false;
    }


    /// <summary>
    /// Checks the UI-camera ray hits in a fixed order: first a prisoner, then a piece, and only
    /// then sends ClickMedal to every hit. It returns true when anything was hit, even if no
    /// receiver handled the message.
    /// </summary>
    bool CheckMedals()
    {

        if (m_cameraUI == null || ClassicGameplay.Instance.GameplayPaused)
            return false;

        Ray uiRay = m_cameraUI.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position);
        RaycastHit[] hits =UnityEngine.Physics.RaycastAll(uiRay);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.GetComponent<PrisonnerSoldier>() != null)
            {
                hit.collider.gameObject.GetComponent<PrisonnerSoldier>().ClickPrisonner(); 
                return true;
            }
        }

        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.GetComponent<Piece>() != null)
            {
                hit.collider.gameObject.GetComponent<Piece>().ClickPiece();
                return true;
            }
        }

        foreach (RaycastHit hit in hits)
        {
            hit.collider.gameObject.SendMessage("ClickMedal",  SendMessageOptions.DontRequireReceiver);
        }
        return hits.Length > 0;
    }


    /// <summary>
    /// Runs only in the None state. A press picks or targets a squad, a hold draws a line and can
    /// show a merge hint, and the release decides between a click, a merge and a line move.
    /// </summary>
    private void UpdateOneTouch()
    {
        if (CurrentInputState == InputState.None)
        {
            if (InputsManager.Instance.InputScreen0.OnDown)
            {
                m_newSquadSelected = false;
                // Each new press clears the current squad's target; tapping near an enemy sets it
                // again below.
                SoldiersManager.Instance.CurrentSquad.TargetSquad = null;

                m_pressedWorldPosition = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
             
                float sqDistance;
                Squad closest = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position), 0, out sqDistance);
                if (closest != null && sqDistance < SimpleClickSelectionOffsetMax * SimpleClickSelectionOffsetMax)
                {
                  
                    // Tracked before SelectSquad changes CurrentSquad, so HandleClick can tell a
                    // fresh selection from a tap meant as a move.
                    m_newSquadSelected = SoldiersManager.Instance.CurrentSquad != closest;
                    SoldiersManager.Instance.SelectSquad(closest);
                    m_moveWorldOffset = m_pressedWorldPosition - closest.CenterOfMass;
                  
                  

                }
                
                else {

                    // Looks again with -1 instead of 0, and uses the result as a target only if
                    // its Team is not TeamPlayer and it lies within the selection radius.
                    Squad f = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position), -1, out sqDistance);
                    if (f != null && f.Team != TeamInformations.TeamPlayer && sqDistance < SimpleClickSelectionOffsetMax*SimpleClickSelectionOffsetMax)
                    {
                        SoldiersManager.Instance.CurrentSquad.TargetSquad = f;
                    }
                    
                }

                // Reset per press so the release measures only this drag.
                m_lineMaxDistance = 0;
                UI.Instance.HideLine();
            }
            else if (InputsManager.Instance.InputScreen0.IsDown)
            {
                if (CanDrawLines)
                {
                    Vector3 position = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
                    UI.Instance.AddPointToLine(position);
                    
                    Debug.DrawRay(position, Vector3.up, Color.red, 1.0f);
                    var dist = Vector3.Distance(position, m_pressedWorldPosition);
                    if (dist > m_lineMaxDistance)
                    {
                        m_lineMaxDistance = dist;
                    }
                }

                // After 0.15 s of holding over another squad within the radius, a paste hint is
                // drawn between the nearest units of both squads, raised 0.75 units.
                if (InputsManager.Instance.InputScreen0.PressedTimer > 0.15f)
                {
                    float sqDistance = 0;
                    Squad f = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position), 0, out sqDistance);

                    if (f != SoldiersManager.Instance.CurrentSquad &&  sqDistance < SimpleClickSelectionOffsetMax*SimpleClickSelectionOffsetMax) {
                        Vector3 pos0 = SoldiersManager.Instance.CurrentSquad.CenterOfMass;
                        Vector3 pos1 = f.CenterOfMass;

                        pos0 = SoldiersManager.Instance.CurrentSquad.ClosestUnitAroundSq(pos0).Position + new Vector3(0, 0.75f, 0);
                        pos1 = f.ClosestUnitAroundSq(pos1).Position + new Vector3(0, 0.75f, 0);

                        UI.Instance.ShowPaste(pos0, pos1);
                    }
                }
            }
            else if (InputsManager.Instance.InputScreen0.OnUp)
            {
                // A drag that stayed within 7 world units of the press point counts as a click. A
                // longer drag either merges, when released over another squad, or sends the
                // current squad along the drawn line.
                ClassicGameplay.Instance.FirstMoveDone = true;
                if (m_lineMaxDistance < 7)
                {
                    HandleClick();
                }
                else
                {
                    float sqDistance = 0;
                    Squad f = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position), 0, out sqDistance);
                  

                    if (f != SoldiersManager.Instance.CurrentSquad && sqDistance < SimpleClickSelectionOffsetMax * SimpleClickSelectionOffsetMax)
                    {
                        Merge(SoldiersManager.Instance.CurrentSquad, f);
                    }
                    else if (CanDrawLines)
                    {

                        Vector3 position = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
                        UI.Instance.AddPointToLine(position);

                        if (CanMove)
                        {
                            SoldiersManager.Instance.MoveCurrentSquad(UI.Instance.CurrentLine);
                        }
                        // A copy of the line is kept so that later short clicks can reuse its
                        // shape through SetNewCenter.
                        UI.Instance.LastLine = new LineNormal(UI.Instance.CurrentLine);
                    }
                }

                UI.Instance.ResetLine();
                UI.Instance.HideLine();
            }
        }
       
    }

    /// <summary>
    /// In None it tries to split and otherwise checks a two-finger release for a merge; in
    /// Splitting it waits for the closing pinch.
    /// </summary>
    private void UpdateMultiTouch()
    {
        
        if (CurrentInputState == InputState.None)
        {
            
            // A second finger cancels any line the first finger was drawing.
            UI.Instance.ResetLine();
            UI.Instance.HideLine();
            if (Split())
            {
                CurrentInputState = InputState.Splitting;
                m_lineMaxDistance = 0;
            }
                
            else if(InputsManager.Instance.InputScreen0.OnUp || InputsManager.Instance.InputScreen1.OnUp)
            {
                float dist1 = Vector2.Distance(InputsManager.Instance.InputScreen0.PressedPosition, InputsManager.Instance.InputScreen1.PressedPosition);
                float dist0 = Vector2.Distance(InputsManager.Instance.InputScreen0.Position, InputsManager.Instance.InputScreen1.Position);
                dist1 = dist0 = 0;
                float f, s;
                Squad squad0 = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.PressedPosition), 0, out f);
                Squad squad1 = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen1.PressedPosition), 0, out s);
                // Both press points must resolve to different squads within a squared distance of
                // 100, which is 10 world units.
                if (squad0 != squad1 && f < 100f && s < 100f)
                {
                    Merge(squad0, squad1);
                }
            }
        }
        else if(CurrentInputState == InputState.Splitting)
        {
            // Widest finger gap in screen pixels since the split started.
            m_lineMaxDistance = Math.Max(m_lineMaxDistance, Vector2.Distance(InputsManager.Instance.InputScreen0.Position, InputsManager.Instance.InputScreen1.Position));
            Vector3 pos0 = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
            Vector3 pos1 = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen1.Position);
            if (InputsManager.Instance.InputScreen0.OnUp || InputsManager.Instance.InputScreen1.OnUp)
            {
                float currDistance = Vector2.Distance(InputsManager.Instance.InputScreen0.Position, InputsManager.Instance.InputScreen1.Position);
               
                // Merges back only after a real pinch: the gap must have exceeded 200 px, closed
                // by more than 60 px, and end below 200 px. For example, 250 down to 150 merges,
                // while 250 down to 210 does not.
                if (m_lineMaxDistance > 200 && currDistance < m_lineMaxDistance && m_lineMaxDistance - currDistance > 60 && currDistance < 200)
                {
                    Merge(m_squad0, m_squad1);
                    DisableMoveFeedback();
                }
                // Whatever the outcome, the gesture ends here: input rests 0.25 s, then the state
                // returns to None.
                RestInputs();
                InputsManager.Instance.InputScreen0.Reset();
                InputsManager.Instance.InputScreen1.Reset();

            }
        }
    }

    /// <summary>
    /// If the press selected a new squad, this selects the squad nearest the press point and shows
    /// it. Otherwise, at the release point, a hold longer than 0.3 s moves to that point with a
    /// fresh single-point line, and a shorter tap recenters the last line and keeps the last
    /// formation.
    /// </summary>
    void HandleClick()
    {
        if (!CanMove)
            return;

        Vector3 position = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.PressedPosition);
        float sqDistance = 0;
        Squad f = SoldiersManager.Instance.ClosestSquadAtPosition(position, 0, out sqDistance);
        if (m_newSquadSelected)
        {
            SoldiersManager.Instance.SelectSquad(f);
            UI.Instance.ShowCurrentSquad();
        }
        else if (SoldiersManager.Instance.CurrentSquad != null)
        {
           
            position = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
            if (InputsManager.Instance.InputScreen0.PressedTimer > 0.3f)
            {
                    SoldiersManager.Instance.MoveCurrentSquad(position);
                UI.Instance.LastLine = new LineNormal(position);
            }
            else
            {
                if (UI.Instance.LastLine != null)
                {
                    UI.Instance.LastLine.SetNewCenter(position);
                }
                else
                {
                    UI.Instance.LastLine = new LineNormal(position);
                }
                SoldiersManager.Instance.MoveSquadLastFormation(SoldiersManager.Instance.CurrentSquad, position);
            }
            SetMoveFeedback(position, 0, false);
        }
    }

    /// <summary>
    /// Shows only the move marker at the given point; no squad is moved.
    /// </summary>
    public void SimulateClic(Vector3 position)
    {
        SetMoveFeedback(position, 0, false);
    }

    /// <summary>
    /// Places marker index at the ground just above y = 0. Without continuous, it disables and
    /// re-enables the marker so the Spawn animation on its first two children restarts. The
    /// marker's timer is reset in both modes.
    /// </summary>
    void SetMoveFeedback(Vector3 position, int index, bool continuous)
    {
        position.y = 0.01f;
        m_feedbackMoves[index].transform.position = position;
        if (!continuous)
        {
            m_feedbackMoves[index].Disable();
        }

        m_feedbackMoves[index].Enable();
        if (!continuous)
        {
            m_feedbackMoves[index].transform.GetChild(0).GetComponentInChildren<SpriteAnimable>().PlayAnimation("Spawn");
            m_feedbackMoves[index].transform.GetChild(1).GetComponentInChildren<SpriteAnimable>().PlayAnimation("Spawn");
        }
        m_feedbackMoves[index].GetComponent<TargetScript>().ResetTimer();
    }

    void DisableMoveFeedback()
    {
        m_feedbackMoves[0].Disable();
        m_feedbackMoves[1].Disable();
    }

    /// <summary>
    /// Returns true only when one squad was split into two halves. Requirements: CanDivide is set,
    /// GetSquads(0) returns at most one squad, and both press points resolve to the same squad
    /// within a squared distance of 400 (20 units).
    /// </summary>
    bool Split()
    {
        if (!CanDivide)
            return false;

        int activeSquadsCount = SoldiersManager.Instance.GetSquads(0).Count;

        if (activeSquadsCount > 1)
        {
            return false;
        }

        // The press midpoint picks the squad to cut; the per-finger lookups below must agree on
        // one squad.
        Vector2 center = (InputsManager.Instance.InputScreen1.PressedPosition + InputsManager.Instance.InputScreen0.PressedPosition) / 2.0f;

        float distance;
        Squad sq = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(center), 0, out distance);

        float dist0;
        float dist1;

        Squad squad0 = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.PressedPosition), 0, out dist0);
        Squad squad1 = SoldiersManager.Instance.ClosestSquadAtPosition(UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen1.PressedPosition), 0, out dist1);
        if (squad0 != squad1)
        {
            return false;
        }

        if (sq != null && dist0 < 20 * 20 && dist1 < 20 * 20)
        {
            // Each finger's offset from the midpoint is turned a quarter turn, which gives a cut
            // through the midpoint at right angles to the fingers. For example, presses at
            // (100,200) and (300,200) give the midpoint (200,200) and cut points (200,300) and
            // (200,100).
            Vector2 dx = (InputsManager.Instance.InputScreen0.PressedPosition + InputsManager.Instance.InputScreen1.PressedPosition) / 2.0f;
            Vector2 dir0 = InputsManager.Instance.InputScreen0.PressedPosition - dx;
            Vector2 dir1 = InputsManager.Instance.InputScreen1.PressedPosition - dx;
            Vector2 center0 = dx + new Vector2(dir0.y, -dir0.x);
            Vector2 center1 = dx + new Vector2(dir1.y, -dir1.x);
            Vector3 position0 = UI.Instance.ComputeWorldPos(center0);
            Vector3 position1 = UI.Instance.ComputeWorldPos(center1);
            LineNormal line = new LineNormal(position0);
            line.AddPoint(position1);

            Squad sqNew = null;
            // The center before the split is kept so the cut line can be drawn where the squad
            // stood.
            Vector3 save = sq.CenterOfMass;
            SoldiersManager.Instance.SplitSquadHalf(sq, line, out sqNew);

            // Whatever CurrentSquad is after SplitSquadHalf stays selected, and the new half is
            // unselected.
            SoldiersManager.Instance.CurrentSquad.Select();

            if (sqNew != null)
            {
                sqNew.UnSelect();
            }


            if (sqNew != null)
            {
                Vector3 dxWorld = UI.Instance.ComputeWorldPos(dx);
                Vector3 position0World = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen0.Position);
                Vector3 position1World = UI.Instance.ComputeWorldPos(InputsManager.Instance.InputScreen1.Position);
                Vector3 newCenter0 = SoldiersManager.Instance.CurrentSquad.CenterOfMass;
                Vector3 newCenter1 = sqNew.CenterOfMass;

                // Compares the two ways of pairing fingers with halves and keeps the one with the
                // smaller total distance, so each half moves toward its nearer finger.
                float dist00 = Vector3.Distance(position0World, newCenter0);
                float dist11 = Vector3.Distance(position1World, newCenter0);

                float dist10 = Vector3.Distance(position0World, newCenter1);
                float dist01 = Vector3.Distance(position1World, newCenter1);

                // Each half is pushed 3 world units from its center along the direction from the
                // midpoint to its finger.
                Vector3 xx0 = (position0World - dxWorld);
                Vector3 xx1 = (position1World - dxWorld);
                xx0.Normalize();
                xx0 *= 3.0f;
                xx1.Normalize();
                xx1 *= 3.0f;

                if (dist00 + dist01 < dist11 + dist10)
                {
                    SoldiersManager.Instance.MoveSquadCurrentFormation(SoldiersManager.Instance.CurrentSquad, newCenter0 + xx0);
                    SoldiersManager.Instance.MoveSquadCurrentFormation(sqNew, newCenter1 + xx1);
                    m_splitWorldOffset0 = position0World - (newCenter0 + xx0);
                    m_splitWorldOffset1 = position1World - (newCenter1 + xx1);
                    m_squad0 = SoldiersManager.Instance.CurrentSquad;
                    m_squad1 = sqNew;
                }
                else
                {
                    SoldiersManager.Instance.MoveSquadCurrentFormation(SoldiersManager.Instance.CurrentSquad, newCenter0 + xx1);
                    SoldiersManager.Instance.MoveSquadCurrentFormation(sqNew, newCenter1 + xx0);
                    m_splitWorldOffset1 = position1World - (newCenter0 + xx1);
                    m_splitWorldOffset0 = position0World - (newCenter1 + xx0);
                    m_squad1 = SoldiersManager.Instance.CurrentSquad;
                    m_squad0 = sqNew;
                }
                // Draws the cut 30 units long, centered on the original center and aligned with
                // the cut line.
                Vector3 toP0 = position0 - position1;
              
                toP0.Normalize();
                UI.Instance.ShowCut(save + toP0 * 15, save - toP0 * 15);

                return true;

            }
        }


        return false;
    }

    /// <summary>
    /// Merges the two squads, then starts the rest period so the same touches cannot trigger
    /// another action right away.
    /// </summary>
    void Merge(Squad squad0, Squad squad1)
    {
        SoldiersManager.Instance.MergeSquads(squad0, squad1, true);
        RestInputs();
    }

    /// <summary>
    /// Blocks gameplay input for 0.25 s; Update clears the flag and sets the state to None once the
    /// timer goes below zero.
    /// </summary>
    void RestInputs()
    {
        m_inputResting = true;
        m_restTimer = 0.25f;
    }



}
