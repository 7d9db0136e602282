using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.World
{
	/// <summary>
	/// An actor on the stage. It carries components, one of each type, marked in its
	/// ComponentSet so systems can filter on them, and is steered by its puppet master, if any.
	/// </summary>
	public class Puppet
	{
		private Dictionary<Type, Component> mComponents = new Dictionary<Type, Component>();
		private ComponentSet mComponentSet = new ComponentSet();
		private IPuppetMaster mMaster;

		/// <summary>
		/// The master's Attach runs here, so it can give the puppet its components.
		/// </summary>
		public Puppet(IPuppetMaster master = null)
		{
			mMaster = master;
			if (mMaster != null)
			{
				mMaster.Attach(this);
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			mComponents[typeof(T)] = component;
			mComponentSet.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			Component component;
			mComponents.TryGetValue(typeof(T), out component);
			return component as T;
		}

		public bool HasComponent<T>() where T : Component
		{
			return mComponentSet.Has<T>();
		}

		/// <summary>
		/// True when this puppet has every component that the filter names.
		/// </summary>
		public bool Match(ComponentSet filter)
		{
			return filter.Match(mComponentSet);
		}

		public void Update(GameTime time)
		{
			if (mMaster != null)
			{
				mMaster.Update(this, time);
			}
		}
	}
}
