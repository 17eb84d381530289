/*
 * Shows subtitle lines over time in a coroutine. Play resets the text, enables the canvas and
 * starts SubtitleCRT. Each frame, the coroutine checks the current line's state and shows it or
 * moves past it, then hides everything when all lines are done. Stop ends the coroutine by name
 * and clears the same state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.UI;

public class SubtitlePlayer : MonoBehaviour
{
    [Header("UI")] 
    public Canvas SubtitleCanvas;
    public Text SubtitleText;

    [Header("Runtime")] 
    public SubtitleData PlayingData;
    public int CurrentLineIndex;
    public float CurrentTime;

    [Header("Settings")] 
    public bool UseUnscaledTime = true;
    
    
    public void Play(SubtitleData data)
    {
        if (data == null)
        {
            return;
        }

        SubtitleText.text = string.Empty;
        this.SubtitleCanvas.enabled = true;

        PlayingData = data;
        // Starting by name is what lets Stop end this coroutine with StopCoroutine("SubtitleCRT").
        StartCoroutine("SubtitleCRT");
    }

    public void Stop()
    {
        StopCoroutine("SubtitleCRT");
        UnsetupData();
    }

    private void UnsetupData()
    {
        this.SubtitleCanvas.enabled = false;
        SubtitleText.text = string.Empty;
        PlayingData = null;
    }

    IEnumerator SubtitleCRT()
    {
        CurrentLineIndex = 0;
        CurrentTime = 0.0f;
        // Starting at -1 means a line whose start lies ahead causes no change until its start time
        // is reached.
        int lastState = -1;

        int lineCount = PlayingData.Lines.Count;
        var l = PlayingData.Lines;
        
        // Lines are visited strictly in list order, so they must be sorted by time, and at most
        // one state change is handled per frame.
        while (CurrentLineIndex < lineCount)
        {
            int state = l[CurrentLineIndex].GetStateForTime(CurrentTime);
            // For example, with a line from 1 s to 3 s: before 1 s the state stays -1, at 1 s the
            // text appears, and at 3 s the index advances and the canvas hides.
            if(state != lastState)
            {
                if (state == 0)
                {
                    SubtitleText.text = l[CurrentLineIndex].Text;
                    this.SubtitleCanvas.enabled = true;
                }
                else if (state == 1)
                {
                    // After advancing, the last state is reset, so an already-active or
                    // already-finished next line is still handled.
                    CurrentLineIndex++;
                    this.SubtitleCanvas.enabled = false;
                }
                lastState = state == 1 ? -1 : state;
            }
            
            // Unscaled time keeps subtitles running while timeScale is zero.
            CurrentTime += UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            yield return null;
        }

        // Reached only when every line has ended. Stop clears the same state when playback is cut
        // short.
        UnsetupData();
    }
}
