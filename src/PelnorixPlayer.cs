/*
 * Runs a Pelnorix.Engine inside a MonoBehaviour that Unity updates once per frame. create builds
 * the host GameObject, and play stores four callbacks and starts initialization. Update then pumps
 * loading while reporting progress, and after that runs the engine until it stops. The GameObject
 * sits in a static field, so at most one player exists at a time.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Pelnorix;
using Obsadex;
using Mimir;

public sealed class PelnorixPlayer : MonoBehaviour
{
    public PelnorixPlayer()
    {
        return;
    }
    
    public static PelnorixPlayer
    create()
    {
        // When a player already exists, this returns null rather than adding a second component,
        // so callers must check the result.
        if ( null != _goPlayer )
            return null;
        
        _goPlayer = new GameObject( "PelnorixPlayer" );
        
        return _goPlayer.AddComponent< PelnorixPlayer >();
    }
    
    public void
    play( Camera camera, InitParam pelnorixInitParam,
          string scenarioName, 
          UnityAction onInitComplete,
          UnityAction< float > onInit,
          UnityAction onInitError,
          UnityAction onFinish )
    {
        this._onInitComplete = onInitComplete;
        this._onInit = onInit;
        this._onInitError = onInitError;
        this._onFinish  = onFinish;
        
        // play must follow create. Until it runs the engine is null, and Update returns straight
        // away.
        this._pelnorixEngine = new Pelnorix.Engine();
        
        this._pelnorixEngine.Initialize( camera, pelnorixInitParam, scenarioName );
        
        return;
    }
    
    public void
    Update()
    {
        if ( null == this._pelnorixEngine )
            return;
        
        if ( false == this._pelnorixEngine.IsInitialized() )
        {
            try
            {
                this._pelnorixEngine.Loading();
                
                float progress = this._pelnorixEngine.GetInitProgress();
                bool  isInitComplete = false;
                if ( true == this._pelnorixEngine.IsInitialized() )
                {
                    // Progress is forced to 1.0 on the frame loading finishes. onInitComplete
                    // fires in that same frame, and from the next frame the else branch runs, so
                    // it fires only once.
                    progress = 1.0F;
                    isInitComplete = true;
                }
                
                if ( null != this._onInit )
                    this._onInit( progress );

                if ( true == isInitComplete && null != this._onInitComplete )
                    this._onInitComplete();        
            }
            catch ( System.Exception )
            {
                // Any exception thrown by loading or by the callbacks above ends playback through
                // onInitError and dispose.
                if ( null != this._onInitError )
                    this._onInitError();
                
                this.dispose();
            }
        }
        else
        {
            // Execute returns false once the scenario has finished, which triggers onFinish and
            // then teardown.
            if ( false == this._pelnorixEngine.Execute() )
            {
                if ( null != this._onFinish )
                    this._onFinish();
                
                this.dispose();
            }
        }
        
        return;
    }
    
    public void
    dispose()
    {
        // The engine is released before its host GameObject is destroyed.
        KcObjectUtil.stfSafeRelease( ref this._pelnorixEngine );
        MmObjectUtil.stfSafeDestroy( ref _goPlayer );
    }
    
    public void
    pause()
    {
        if ( null != this._pelnorixEngine )
            this._pelnorixEngine.Pause( true );
    }
    
    public void
    resume()
    {
        if ( null != this._pelnorixEngine )
            this._pelnorixEngine.Pause( false );
    }
    
    private static GameObject _goPlayer;
    
    private UnityAction _onInitComplete;
    private UnityAction<float> _onInit;
    private UnityAction _onInitError;
    private UnityAction _onFinish;

    private Pelnorix.Engine _pelnorixEngine;
}

/* MmEOF */
