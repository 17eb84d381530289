using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StatSystem;

public class StandaloneMoviePlayer : AbstractMoviePlayer
{
    [Header("UI")]
    public RawImage MovieRawImage;
    public CanvasGroup CanvasGroup;
    
    
    [Header("Runtime")]
    public CinematicData CinematicData;
    
    
    private System.Action _callback;
    
        
    
    [Header("Runtime Created and Cleared - Do Not Edit!")]
    public MovieTexture MovieTexture;

    private WWW _www;


    public override void Setup(CinematicData data, System.Action callback)
    {
        CinematicData = data;
        this._callback = callback;
        
        
        StartCoroutine("LoadMovie");
    }

    public override bool IsMoviePathValid(CinematicData data)
    {
        if(string.IsNullOrEmpty(data.MoviePath))
        {
            Debug.LogError("Invalid movie path " + $"\"{(data.MoviePath == null ? "null" : data.MoviePath)}\"" + " on data " + $"\"{data.name}\"", data);
            return false;
        }
        
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, data.MoviePath);
        if (System.IO.File.Exists(filePath) == false)
        {
            Debug.LogError("File at movie path does not exist " + $"\"{filePath}\"" + " on data " + $"\"{data.name}\"", data);
            return false;
        }

        return true;
    }
    
    
    IEnumerator LoadMovie()
    {
        var path = System.IO.Path.Combine("file:///" + Application.streamingAssetsPath, CinematicData.MoviePath);
        _www = new WWW(path);
        this.MovieTexture = _www.movie;
        
        
        while (this.MovieTexture.isReadyToPlay == false)
        {
            yield return null;

            if (_www.error != null)
            {
                Debug.LogError("Failed loading movie at path " + $"\"{path}\"", gameObject);
                Debug.LogError(_www.error, gameObject);
                
                _callback();
                
                Destroy(_www.movie);
                _www.Dispose();
                _www = null;
                Destroy(MovieTexture);
                MovieTexture = null;
                yield break;
            }
        }
        
        _callback();
        
        while (_www.isDone == false)
        {
            yield return null;
            
            if (_www.error != null)
            {
                Debug.LogError("Failed loading movie at path " + $"\"{path}\"", gameObject);
                Debug.LogError(_www.error, gameObject);
                
                _callback();
                
                Destroy(_www.movie);
                _www.Dispose();
                _www = null;
                Destroy(MovieTexture);
                MovieTexture = null;
                yield break;
            }
        }

        Destroy(_www.movie);
        _www.Dispose();
        _www = null;
    }

    public override void Play(CinematicData data)
    {
        this.CanvasGroup.alpha = 1.0f;
        this.MovieRawImage.texture = this.MovieTexture;
        if (MovieTexture != null)
        {
            this.MovieTexture.Play();
        }
    }

    public override void Stop()
    {
        this.StopCoroutine("LoadMovie");
        if (_www != null)
        {
            Destroy(_www.movie);
            _www.Dispose();
            _www = null;
        }

        this.CanvasGroup.alpha = 0.0f;
        if (this.CinematicData != null && MovieTexture)
        {
            this.MovieTexture.Stop();
        }
    }

    public override void Clear()
    {
        if (this.MovieRawImage.texture != null)
        {
            Destroy(this.MovieRawImage.texture);
            this.MovieRawImage.texture = null;
        }

        if (this.CinematicData != null)
        {
            if (this.MovieTexture != null)
            {
                Destroy(this.MovieTexture);
                this.MovieTexture = null;   
            }
            
            this.CinematicData = null;
        }
        
    }
}
