/*
 * Typed persisted values built on ESData<T>. Each subclass binds bool, double, float, int or long
 * to the matching PlayerPrefsAES setter and getter under its Name key. A subclass supplies only
 * Save and Load, and its constructor forwards the name, default value and autoSave flag unchanged
 * to ESData<T>.
 */
using _UI.Scripts.Util.Core;
using XPlugin.Security;

namespace _UI.GameScript.Util.Core
{
    /// <summary>
    /// ES存储的Bool类型变量
    /// </summary>
    /// <remarks>对变量的修改会自动存储</remarks>
    public class ESBool : ESData<bool>
    {
        public ESBool(string name, bool defaultValue, bool autoSave = true) : base(name, defaultValue, autoSave)
        {
        }

        public override void Save() => PlayerPrefsAES.SetBool(Name, Value);

        /// <summary>
        /// The second argument is a fixed false and not the defaultValue given to the constructor.
        /// </summary>
        public override bool Load() => PlayerPrefsAES.GetBool(Name, false);
    }

    /// <summary>
    /// ES存储的double类型变量
    /// </summary>
    /// <remarks>对变量的修改会自动存储</remarks>
    public class ESDouble : ESData<double>
    {
        public ESDouble(string name, double defaultValue, bool autoSave = true) : base(name, defaultValue, autoSave)
        {
        }

        public override void Save() => PlayerPrefsAES.SetDouble(Name, Value);

        /// <summary>
        /// The second argument is a fixed 0d, independent of the constructor's defaultValue.
        /// </summary>
        public override double Load() => PlayerPrefsAES.GetDouble(Name, 0d);
    }

    /// <summary>
    /// ES存储的float类型变量
    /// </summary>
    /// <remarks>对变量的修改会自动存储</remarks>
    public class ESFloat : ESData<float>
    {
        public ESFloat(string name, float defaultValue, bool autoSave = true) : base(name, defaultValue, autoSave)
        {
        }

        public override void Save() => PlayerPrefsAES.SetFloat(Name, Value);

        /// <summary>
        /// The second argument is a fixed 0f, independent of the constructor's defaultValue.
        /// </summary>
        public override float Load() => PlayerPrefsAES.GetFloat(Name, 0f);
    }

    /// <summary>
    /// ES存储的int类型变量
    /// </summary>
    /// <remarks>对变量的修改会自动存储</remarks>
    public  class ESInt : ESData<int>
    {
        public ESInt(string name, int defaultValue, bool autoSave = true) : base(name, defaultValue, autoSave)
        {
        }

        public override void Save() => PlayerPrefsAES.SetInt(Name, Value);

        /// <summary>
        /// The second argument is a fixed 0, independent of the constructor's defaultValue.
        /// </summary>
        public override int Load() => PlayerPrefsAES.GetInt(Name, 0);
    }

    /// <summary>
    /// ES存储的long类型变量
    /// </summary>
    /// <remarks>对变量的修改会自动存储</remarks>
    public class ESLong : ESData<long>
    {
        public ESLong(string name, long defaultValue, bool autoSave = true) : base(name, defaultValue, autoSave)
        {
        }

        public override void Save() => PlayerPrefsAES.SetLong(Name, Value);

        /// <summary>
        /// The second argument is a fixed 0L, independent of the constructor's defaultValue.
        /// </summary>
        public override long Load() => PlayerPrefsAES.GetLong(Name, 0L);
    }
}
