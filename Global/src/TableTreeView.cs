/*
 * Builds a tree of items that mirrors the GameObject hierarchy, with an extra leaf for each
 * renderer material and collider. The tree is then narrowed through the base filter, either by a
 * case-insensitive name match or by membership in a given object list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TableTreeView : BxTreeView {
	protected List<GameObject> m_listFilter;
	protected string m_nameFilter = string.Empty;

	//
	// --- Build a custom tree, using gameobject structure, but adding items for renderer materials
	//
	public override BxTreeView.Item BuildGameObjectTree(GameObject o, bool root = true) {
		if(o == null) return null;
		
		// An object item holds its GameObject in o, a material item holds a string and a collider
		// item holds the Collider, so code that reads o must check its type. Only the top-level
		// call stores m_root.
		BxTreeView.Item t = new BxTreeView.Item();
		t.o = o;
		t.name = ((GameObject)t.o).name;
		if(root)
			m_root = t;

		// add renderer materials
		if(o.renderer != null) {
			for(int i=0; i<o.renderer.materials.Length; i++) {
				BxTreeView.Item tm = new BxTreeView.Item();
				// A material item is keyed by object path plus index, so for path P the second
				// material gets "P_1" and the label "Material 2(...)".
				tm.o = Utils.GetGameObjectPath(o) + "_" + i;
				tm.name = "Material " + (i+1) + "("+ o.renderer.materials[i].name +")";
				tm.parent = t;
				t.children.Add(tm);
			}
		}

		// add colliders
		if(o.collider != null) {
			Component[] cs = o.GetComponents<Collider>();
			// One child is added per collider, with that collider and its material name.
			foreach(Component c in cs) {
				BxTreeView.Item tm = new BxTreeView.Item();
				tm.o = c;
				tm.name = "Physics " + ((Collider)c).material.name;
				tm.parent = t;
				t.children.Add(tm);
			}
		}

		// hierarchy
		for(int i=0; i<o.transform.childCount; i++) {
			BxTreeView.Item st = BuildGameObjectTree(o.transform.GetChild(i).gameObject, false);
			st.parent = t;
			t.children.Add(st);
		}

		return t;
	}
	

	//
	// --- Filtering mechanism
	//
	public void FilterByName(string part) {
		// An empty string clears the filter. Otherwise the part is lowercased once here, so
		// NameFilter matches a substring regardless of case.
		if(part == string.Empty) {
			SetFilterOff();
		} else {
			m_nameFilter = part.ToLower();
			SetFilter(new BxTreeView.Filter(NameFilter));
		}
		ApplyFilter(null, true);
	}
	private bool NameFilter(BxTreeView.Item i) {

		if(i == null) return false;
		if(i.name.ToLower().Contains(m_nameFilter)) {
			return true;
		}
		return false;
	}

	public void FilterByObjectsList(List<GameObject> l) {
		if(l == null) {
			SetFilterOff();
		} else {
			m_listFilter = l;
			SetFilter(new BxTreeView.Filter(ListFilter));
		}
		ApplyFilter(null, true);
	}
	private bool ListFilter(BxTreeView.Item i) {
		if(i == null || m_listFilter == null) return false;
		// Only items holding a GameObject can match, so material and collider items never pass a
		// list filter.
		if(i.o as GameObject != null && m_listFilter.Contains(i.o as GameObject)) {
			return true;
		}
		return false;
	}
}
