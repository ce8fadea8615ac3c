using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.Diagnostics;

namespace velralix
{
public class fgContentLoader
{
	ContentManager _content;
	List<String> _rsc_to_load = new List<String>();
	int _initial_count = -1;
	int _min_elapsed_ms;

	public fgContentLoader(ContentManager content)
	{
		_content = content;
		_min_elapsed_ms = 1;
	}

	public void Add(String rsc)
	{
		_rsc_to_load.Add(rsc);
	}

	public void Add(List<String> rsc_to_load)
	{
		for (int i = 0; i < rsc_to_load.Count; i++) _rsc_to_load.Add(rsc_to_load[i]);
	}

	public void Add(List<String> rsc_to_load, string prefix)
	{
		// A null prefix adds nothing.
		for (int i = 0; i < rsc_to_load.Count; i++) if (prefix != null) _rsc_to_load.Add(prefix+rsc_to_load[i]);
	}

	public bool FullyLoaded { get { return _rsc_to_load.Count == 0; } }
	public float LoadedValue
	{
		get
		{
			if (_initial_count == -1) return 0;
			// E.g. 10 items at the first Update with 4 left gives 0.6.
			return 1f-(float)_rsc_to_load.Count / (float)_initial_count;
		}
	}

	/// <summary>
	/// Update content load: loads at least one item, and keeps loading until 1ms has elapsed
	/// </summary>
	public void Update()
	{
		// The count is captured at the first Update, not when items are added.
		if (_initial_count == -1) _initial_count = _rsc_to_load.Count;
		// timer
		Stopwatch timer = Stopwatch.StartNew();
		// At least one item loads per call, even a slow one; more follow until 1 ms has passed.
		do
		{
			// load next
			_LoadNextItem();
		}
		// loading of next item within the time spand
		while (timer.ElapsedMilliseconds < _min_elapsed_ms && !FullyLoaded);
	}

	void _LoadNextItem()
	{
		if (_rsc_to_load.Count == 0) return;
		fgGame.Get.TryLoadContent<object>(_content, _rsc_to_load[0]);
		// The item is dropped whether or not it loaded; the result is not kept because the
		// ContentManager keeps loaded assets cached.
		_rsc_to_load.RemoveAt(0);
	}
}

}
