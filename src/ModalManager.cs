/*
 * Base class for modal flows with several steps. Subclasses override openModal(index) to build
 * each screen, read their inputs through getArg, and record the result in endParams. end passes
 * endParams to onEnd and then destroys the manager's GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class ModalManager : MonoBehaviour {
	
	public ModalManager _instance;
	
	private Modal _modal;
	public Modal modal {
		get {
			return _modal;
		}
		set {
			_modal = value;
		}
	}
	
	private Canvas _targetCanvas;
	public Canvas targetCanvas {
		get {
			return _targetCanvas;
		}
		set {
			_targetCanvas = value;
		}
	}
	
	private UnityAction<Dictionary<string, string>> _onEnd;
	public UnityAction<Dictionary<string, string>> onEnd {
		get {
			return _onEnd;
		}
		set {
			_onEnd = value;
		}
	}
	
	private Dictionary<string, string> _args;
	public Dictionary<string, string> args {
		get {
			return _args;
		}
		set {
			_args = value;
		}
	}
	
	private Dictionary<string, string> _endParams = new Dictionary<string, string>();
	public Dictionary<string, string> endParams {
		get {
			return _endParams;
		}
		set {
			_endParams = value;
		}
	}

	public virtual void openModal(int index) {
	}
	
	public virtual void end() {
		if ( _onEnd != null ) _onEnd(_endParams);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Returns an empty string when the key is absent; args must already be assigned, or the lookup
	/// throws.
	/// </summary>
	protected string getArg(string key) {
		if ( _args.ContainsKey(key) ) {
			return _args[key];
		}
		return string.Empty;
	}

	public string getEndParam(string key) {
		if ( endParams.ContainsKey(key) ) {
			return endParams[key];
		}
		return string.Empty;
	}
}
