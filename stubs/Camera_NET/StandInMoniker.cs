// Stand-in for the DirectShow device moniker of the stand-in camera: the device is never bound, so it supports none of its members.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace Camera_NET
{
    /// <summary>
    /// Every member throws NotSupportedException, unlike a device moniker from the DirectShow
    /// system device enumerator, which gives a display name and binds to a property bag and to the
    /// capture filter.
    /// </summary>
    internal class StandInMoniker : IMoniker
    {
        public void GetClassID(out Guid pClassID) => throw new NotSupportedException();
        public int IsDirty() => throw new NotSupportedException();
        public void Load(IStream pStm) => throw new NotSupportedException();
        public void Save(IStream pStm, bool fClearDirty) => throw new NotSupportedException();
        public void GetSizeMax(out long pcbSize) => throw new NotSupportedException();
        public void BindToObject(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult) => throw new NotSupportedException();
        public void BindToStorage(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riid, out object ppvObj) => throw new NotSupportedException();
        public void Reduce(IBindCtx pbc, int dwReduceHowFar, ref IMoniker ppmkToLeft, out IMoniker ppmkReduced) => throw new NotSupportedException();
        public void ComposeWith(IMoniker pmkRight, bool fOnlyIfNotGeneric, out IMoniker ppmkComposite) => throw new NotSupportedException();
        public void Enum(bool fForward, out IEnumMoniker ppenumMoniker) => throw new NotSupportedException();
        public int IsEqual(IMoniker pmkOtherMoniker) => throw new NotSupportedException();
        public void Hash(out int pdwHash) => throw new NotSupportedException();
        public int IsRunning(IBindCtx pbc, IMoniker pmkToLeft, IMoniker pmkNewlyRunning) => throw new NotSupportedException();
        public void GetTimeOfLastChange(IBindCtx pbc, IMoniker pmkToLeft, out FILETIME pFileTime) => throw new NotSupportedException();
        public void Inverse(out IMoniker ppmk) => throw new NotSupportedException();
        public void CommonPrefixWith(IMoniker pmkOther, out IMoniker ppmkPrefix) => throw new NotSupportedException();
        public void RelativePathTo(IMoniker pmkOther, out IMoniker ppmkRelPath) => throw new NotSupportedException();
        public void GetDisplayName(IBindCtx pbc, IMoniker pmkToLeft, out string ppszDisplayName) => throw new NotSupportedException();
        public void ParseDisplayName(IBindCtx pbc, IMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out IMoniker ppmkOut) => throw new NotSupportedException();
        public int IsSystemMoniker(out int pdwMksys) => throw new NotSupportedException();
    }
}
