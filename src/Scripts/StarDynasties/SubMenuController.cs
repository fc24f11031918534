/// <summary>
/// Tracks a locked flag and calls the LockExt or UnlockExt hooks only when the state actually
/// changes, so repeated Lock or Unlock calls do nothing in subclasses.
/// </summary>
internal class SubMenuController : ExtendedBehaviour {
    protected bool IsLocked { get; private set; }

    public void Lock() {
        if (!IsLocked) {
            IsLocked = true;
            LockExt();
        }
    }
    public void Unlock() {
        if (IsLocked) {
            IsLocked = false;
            UnlockExt();
        }
    }
    protected virtual void LockExt() { }
    protected virtual void UnlockExt() { }
}
