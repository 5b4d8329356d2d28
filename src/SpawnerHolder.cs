/*
 * Base class whose virtual hooks return neutral defaults: not initialized, locally enabled, not
 * empty, no action, no display change. Subclasses override only what they need.
 */
namespace BRIMELIN {
    public class SpawnerHolder {
		public virtual bool IsInitialized() { return false; }
		public virtual bool CheckDestroyAtStart() { return false; }
		public virtual bool IsLocalEnable() { return true; }
		public virtual bool IsEmpty() { return false; }
		public virtual bool DoAction() { return false; }
		public virtual bool IsChangedDisplay() { return false; }
		public virtual void FirstDisplay() {}
		public virtual void UpdateDisplay() {}
		public virtual bool IsTipsTriggered() { return false; }
		public virtual bool IsUseDragonManure() { return false; }
    }
}
