/*
 * Wraps a native data-pool library through P/Invoke as four classes that hold native handles.
 * DataPool opens a pool file, builds a key dictionary for it, resolves query expressions and
 * caches its top-level begin/end iterators. DataPoolVariable, DataPoolIterator and
 * DataPoolElementIterator each wrap one native pointer, and their operators and indexers forward
 * to native calls. Iterators release their handles in finalizers. Variables instead queue their
 * pointers into a static map, which DataPool.Release empties and frees through ClearDataVariable.
 * TestDataPool is a MonoBehaviour that shows queries, key lookups and enumeration against sample
 * files.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// 数据池访问类
/// </summary>
public class DataPool {
    // 数据池访问常量
    public const string IMPORT_NAME = "AngelicaMobile";

// 数据池访问类型
    public enum TypeCategory {
        /// <summary>
        /// Values count up from 0 in declaration order. DataPoolVariable_Category's return value is
        /// cast straight to this enum, so the order must match the native numbering.
        /// </summary>
        UNDEFINE = 0,   //  未定义
        BYTE,           //  字符
        WORD,           //  短整数
        DWORD,          //  整数
        QWORD,          //  长整数
        SBYTE,          //  有符号字符
        SWORD,          //  有符号短整数
        SDWORD,         //  有符号整数
        SQWORD,         //  有符号长整数
        FLOAT,          //  浮点
        STRING,         //  字符串
        STRINGA,        //  ASCII字符串
        ENUM,           //  枚举
        FLAG,           //  标志
        STRUCT,         //  结构体
        STRUCTALWAYS,   //  按会话保留结构体，不会被动态清理
        MAX
        };

    // 数据池文件访问标志
    [Flags]
    public enum DataPoolLoad {
        /// <summary>
        /// Passed to the native loaders as the uint dwFlag argument.
        /// </summary>
        ReadOnly = 1    //  只读
        };

    // 数据池句柄
    private IntPtr cobj;

    // 数据字典
    private IntPtr cobj_dict;

    // 数据池成员起始迭代器
    private DataPoolIterator itBegin;

    // 数据池成员结束迭代器
    private DataPoolIterator itEnd;

    /// <summary>
    /// Kept only so Release can name the file in its log line.
    /// </summary>
    private string fileName;

    /// <summary>
    /// __declspec(dllexport) DataPool_t* __cdecl DataPool_CreateFromFileA(const char* szFilename,af_CSTDFILE* pHandle);
    /// </summary>
    [DllImport(IMPORT_NAME)]
    public static extern IntPtr DataPool_CreateFromFileA([MarshalAs(UnmanagedType.LPStr)]String szFilename, uint dwFlag);

    /// <summary>
    /// __declspec(dllexport) DataPool_t* __cdecl DataPool_CreateFromFileA_PCK(const char* szFilename,af_CSTDFILE* pHandle);
    /// </summary>
    [DllImport(IMPORT_NAME)]
    public static extern IntPtr DataPool_CreateFromFileA_PCK([MarshalAs(UnmanagedType.LPStr)]String szFilename, uint dwFlag);

    /// <summary>
    /// __declspec(dllexport) void __cdecl DataPool_Release(DataPool_t* nDataPool);
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern void DataPool_Release(IntPtr _cobj);

    /// <summary>
    /// __declspec(dllexport) DataPoolVariable_t*  __cdecl DataPool_QueryByExpression(DataPool_t* nDataPool,LPCSTR szExpression);
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr DataPool_QueryByExpression(IntPtr nDataPool, [MarshalAs(UnmanagedType.LPStr)] String szExpression);

    /// <summary>
    /// __declspec(dllexport) struct DataPoolIterator_t* __cdecl DataPool_Begin(struct DataPool_t* nDataPool);
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr DataPool_Begin(IntPtr nDataPool);

    /// <summary>
    /// __declspec(dllexport) struct DataPoolIterator_t* __cdecl DataPool_End(struct DataPool_t* nDataPool);
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr DataPool_End(IntPtr nDataPool);

    /// <summary>
    /// __declspec(dllexport) struct DataPoolDict_t* __cdecl DataPool_BuildDict(struct DataPool_t* nDataPool);
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr DataPool_BuildDict(IntPtr nDataPool);

    /// <summary>
    /// __declspec(dllexport) size_t __cdecl DataPoolDict_SetKeyOfArray(struct DataPoolDict_t* nDict,const char* szSpace,const char* szVariable,const char* szKey);
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int DataPoolDict_SetKeyOfArray(IntPtr nDict,[MarshalAs(UnmanagedType.LPStr)] String szSpace ,[MarshalAs(UnmanagedType.LPStr)] String szVariable, [MarshalAs(UnmanagedType.LPStr)]String szKey);

    /// <summary>
    /// Frees the dictionary built by DataPool_BuildDict; called from Release.
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern void DataPoolDict_Release(IntPtr nDict);

    /// <summary>
    /// __declspec(dllexport) int __cdecl DataPoolDict_FindByKey(struct DataPoolDict_t* nDict,const char* szSpace,int nKeyValue,const char** szVariable,int* length);
    /// </summary>
    [DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int DataPoolDict_FindByKey(IntPtr nDict, [MarshalAs(UnmanagedType.LPStr)] String szSpace, int nKeyValue, ref IntPtr szVariable, ref int length);
    
    /// <summary>
    /// Nothing is opened here; one of the Load methods must run before Query, begin or FindByKey.
    /// </summary>
    public DataPool() {

    }

    /// <summary>
    /// Keys are native variable pointers widened to long; the value 1 is never read. The map is
    /// static, so it collects pointers from every pool.
    /// </summary>
    public static Dictionary<long, int> DataPoolVarMap = new Dictionary<long, int>();
    /// <summary>
    /// Guards DataPoolVarMap, which finalizers fill while Release drains it.
    /// </summary>
    private static object _lock = new object();
    public bool Load(string filename, DataPoolLoad load) {
        fileName = filename;
        // The file is opened under an Assets folder in the working directory. With working
        // directory W and name "a.DTP", the path becomes W/Assets/a.DTP.
        string curPath = Environment.CurrentDirectory + "/Assets/" + filename;
        Debug.Log(curPath);
        cobj = DataPool_CreateFromFileA(curPath, (uint)load);
        // Iterators are only created for a nonzero handle. After a failed open, begin() and end()
        // return null.
        if (!cobj.Equals(IntPtr.Zero)) {
            itBegin = new DataPoolIterator(DataPool.DataPool_Begin(cobj));
            itEnd = new DataPoolIterator(DataPool.DataPool_End(cobj));
        }
        // The dictionary is built whether or not the open succeeded.
        cobj_dict = DataPool_BuildDict(cobj);
        return !cobj.Equals(IntPtr.Zero);
    }
    public bool LoadDPCFileForEditorNoneGame(string filename, DataPoolLoad load)
    {
        fileName = filename;
        // Sets the Assets folder as the base directory, then opens the bare file name relative to
        // it.
        AFileWrapper.exp_af_SetBaseDir(Environment.CurrentDirectory + "\\Assets");
        cobj = DataPool_CreateFromFileA(fileName, (uint)load);
        if (!cobj.Equals(IntPtr.Zero))
        {
            itBegin = new DataPoolIterator(DataPool.DataPool_Begin(cobj));
            itEnd = new DataPoolIterator(DataPool.DataPool_End(cobj));
        }
        cobj_dict = DataPool_BuildDict(cobj);
        // Returns true in every case; a failed open shows only as a zero cobj.
        return true;
    }

    public bool LoadFromStreamingAssets(string filename, DataPoolLoad load) {
        fileName = filename;
        // The name is handed to the native loader unchanged, with no path prefix.
        cobj = DataPool_CreateFromFileA(filename, (uint)load);
        if (!cobj.Equals(IntPtr.Zero)) {
            itBegin = new DataPoolIterator(DataPool.DataPool_Begin(cobj));
            itEnd = new DataPoolIterator(DataPool.DataPool_End(cobj));
        }
        cobj_dict = DataPool_BuildDict(cobj);
        return !cobj.Equals(IntPtr.Zero);

    }

    public bool LoadFromPackage(string filename, DataPoolLoad load)
    {
        fileName = filename;
        // Uses the package-file variant of the native loader; DataAnimEvent.LoadData opens its
        // pool this way.
        cobj = DataPool_CreateFromFileA_PCK(filename, (uint)load);

        if (!cobj.Equals(IntPtr.Zero))
        {
            itBegin = new DataPoolIterator(DataPool.DataPool_Begin(cobj));
            itEnd = new DataPoolIterator(DataPool.DataPool_End(cobj));
        }
        cobj_dict = DataPool_BuildDict(cobj);
        // Returns true whatever the native call returned.
        return true;
    }

    /// <summary>
    /// The finalizer frees nothing; the native pool and dictionary are released only by an explicit
    /// Release call.
    /// </summary>
    ~DataPool() {
        
    }

    // 释放
    public void Release() {
        Debug.Log("DataPoolRelease:" + fileName);
        // Queued variable pointers are freed before the dictionary and the pool handle. Because
        // the map is static, this frees variables queued from every pool, not only this one.
        ClearDataVariable();
        DataPoolDict_Release(cobj_dict);
        DataPool_Release(this.cobj);
    }

    /// <summary>
    /// 按表达式搜索一个数据变量
    /// </summary>
    /// <param name="strExpression">搜索表达式串</param>
    /// <returns>成功返回DataPoolVariable类，失败返回非法的DataPoolVariable类</returns>
    public DataPoolVariable Query(string strExpression) {
        // A zero pointer from the native query becomes a DataPoolVariable whose IsValid is false,
        // so callers test IsValid rather than null.
        IntPtr ret = DataPool_QueryByExpression(cobj, strExpression);
        return new DataPoolVariable(ret);
    }


    /// <summary>
    /// 开始迭代器，指向数据池中第一个成员
    /// </summary>
    /// <returns>数据池成员迭代器</returns>
    public DataPoolIterator begin() {
        // Returns the cached iterator itself. A loop that increments it, as in test1, also moves
        // the stored begin iterator for later callers.
        return this.itBegin;
    }

    public DataPoolIterator end() {
        return this.itEnd;
    }

    public int SetKeyOfArray(String szSpace, String szVariable, String szKey) {
        // Registers szKey as the key field of array szVariable within the space szSpace.
        // ElementDataSample registers "id" for ten arrays under "essence" so one FindByKey call
        // can search them all.
        return DataPoolDict_SetKeyOfArray(cobj_dict, szSpace,szVariable, szKey);
    }

    public DataPoolVariable FindByKey(String szSpace,int nKeyValue) {
        IntPtr szVariable = IntPtr.Zero;
        int length = 0;
        // The native call fills szVariable with the matching array's name and length with its byte
        // count, and returns the element index. A negative index means no match.
        int nIndex = DataPoolDict_FindByKey(this.cobj_dict, szSpace, nKeyValue, ref szVariable, ref length);
        if (nIndex >= 0) {
            // Decodes exactly length bytes as ASCII, so no terminator is needed.
            string variableName = DataPoolVariable.IntPtrToStringASCII(szVariable,length);
            // Re-queries the array by name and indexes it. Index 4 in array "x" becomes
            // Query("x")[4].
            return Query(variableName)[nIndex];
        }
        // Unlike Query, a miss returns null rather than an invalid variable.
        return null;
    }

    /// <summary>
    /// Called from DataPoolVariable's finalizer, which runs on the finalizer thread, so the native
    /// release is deferred to ClearDataVariable on the caller's thread.
    /// </summary>
    public static void ReleaseDataVariable(long ptr)
    {
        lock (_lock)
        {
            // Dictionary.Add throws if the same pointer value is queued twice before a clear.
            DataPoolVarMap.Add(ptr, 1);
        }
    }

    public static void ClearDataVariable()
    {
        lock (_lock)
        {
            foreach (var item in DataPoolVarMap)
            {
                var cobj = new IntPtr(item.Key);
                // Each queued native variable is released exactly once here, and then the map is
                // emptied.
                DataPoolVariable.DataPoolVariable_Release(cobj);
            }
            DataPoolVarMap.Clear();
        }
    }

    /// <summary>
    /// Exposes the raw native pool handle, which is zero after a failed load.
    /// </summary>
    public IntPtr GetCObj()
    {
        return cobj;
    }
}

// 数据池元素链表迭代器
public class DataPoolElementIterator {
    /// <summary>
    /// Native element-iterator handle, owned by this object and released in the finalizer.
    /// </summary>
    private IntPtr cobj;

    /// <summary>
    /// DataPoolElementIterator_t* __cdecl DataPoolElementIterator_Clone(struct DataPoolElementIterator_t* nIterator);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolElementIterator_Clone(IntPtr nIterator);

    /// <summary>
    /// __declspec(dllexport) int __cdecl DataPoolElementIterator_sub(struct DataPoolElementIterator_t* nIterator1,struct DataPoolElementIterator_t* nIterator2);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern int DataPoolElementIterator_sub(IntPtr nIterator1, IntPtr nIterator2);

    /// <summary>
    /// __declspec(dllexport) int __cdecl DataPoolElementIterator_Compare(struct DataPoolElementIterator_t* nIterator1,struct DataPoolElementIterator_t* nIterator2);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern int DataPoolElementIterator_Compare(IntPtr nIterator1, IntPtr nIterator2);

    /// <summary>
    /// __declspec(dllexport) struct DataPoolElementIterator_t* __cdecl DataPoolElementIterator_inc(struct DataPoolElementIterator_t* nIterator);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolElementIterator_inc(IntPtr nIterator);

    public DataPoolElementIterator(IntPtr nIter) {
        this.cobj = nIter;
    }

    /// <summary>
    /// Frees the native handle through DataPoolIterator_Release when the object is collected.
    /// </summary>
    ~DataPoolElementIterator() {
        DataPoolIterator.DataPoolIterator_Release(cobj);
    }


    /// <summary>
    /// 获得指向当前变量的根迭代器
    /// </summary>
    public DataPoolIterator begin() {
        // Opens a member iterator over the current array element; each call creates a new native
        // iterator.
        IntPtr ptr = DataPoolIterator.DataPoolIterator_Begin(cobj);
        return new DataPoolIterator(ptr);
    }

    /// <summary>
    /// 获得指向当前变量的根迭代器
    /// </summary>
    public DataPoolIterator end() {
        IntPtr ptr = DataPoolIterator.DataPoolIterator_End(cobj);
        return new DataPoolIterator(ptr);
    }


    /// <summary>
    /// 获得当前迭代器指向变量的变量名
    /// </summary>
    /// <returns></returns>
    public string VariableName() {
        // The native call returns a pointer and fills length with its byte count; exactly that
        // many bytes are copied and decoded as ASCII.
        int length = 0;
        IntPtr ptr = DataPoolIterator.DataPoolIterator_Name(cobj, ref length);
        Byte[] bytes = new Byte[length];
        Marshal.Copy(ptr, bytes, 0, length);
        return System.Text.Encoding.ASCII.GetString(bytes);
    }

    /// <summary>
    /// 获得当前迭代器指向变量
    /// </summary>
    public DataPoolVariable ToVariable() {
        IntPtr ptr = DataPoolIterator.DataPoolIterator_ToVariable(cobj);
        return new DataPoolVariable(ptr);
    }

    /// <summary>
    /// 拷贝一个迭代器
    /// </summary>
    public DataPoolElementIterator Clone() {
        // Creates a separate native iterator, so moving the copy leaves this one where it is.
        IntPtr ptr = DataPoolElementIterator_Clone(cobj);
        return new DataPoolElementIterator(ptr);
    }

    /**
    *	重载运算符
    */
    public override bool Equals(object obj) {
        if (this.GetType() != obj.GetType()) {
            return false;
        }
        // A nonzero native compare result is treated as equal here and in ==, and zero as unequal
        // in !=.
        return DataPoolElementIterator_Compare(this.cobj, (obj as DataPoolElementIterator).cobj) != 0 ? true : false;
    }

    public override int GetHashCode() {
        // Uses the reference-based hash from object.
        return base.GetHashCode();
    }

    public static int operator -(DataPoolElementIterator it1, DataPoolElementIterator it2) {
        // The native difference between the two positions; EnumArray in TestDataPool prints it as
        // the element's index.
        return DataPoolElementIterator_sub(it1.cobj, it2.cobj);
    }

    public static bool operator !=(DataPoolElementIterator it1, DataPoolElementIterator it2) {
        return DataPoolElementIterator_Compare(it1.cobj, it2.cobj) == 0;
    }


    public static bool operator ==(DataPoolElementIterator it1, DataPoolElementIterator it2) {
        return DataPoolElementIterator_Compare(it1.cobj, it2.cobj) != 0 ? true : false;
    }


    public static DataPoolElementIterator operator ++(DataPoolElementIterator it) {
        // Advances the native iterator in place and returns the same object, so every reference to
        // it sees the move.
        DataPoolElementIterator_inc(it.cobj);
        return it;
    }
}

/// <summary>
/// 数据池成员迭代器
/// </summary>
public class DataPoolIterator {
    /// <summary>
    /// Native member-iterator handle, owned by this object and released in the finalizer.
    /// </summary>
    private IntPtr cobj;

    /// <summary>
    /// __declspec(dllexport) struct DataPoolIterator_t* __cdecl DataPoolIterator_Begin(struct DataPoolIterator_t* nIterator);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolIterator_Begin(IntPtr nIterator);

    /// <summary>
    /// __declspec(dllexport) struct DataPoolIterator_t* __cdecl DataPoolIterator_End(struct DataPoolIterator_t* nIterator);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolIterator_End(IntPtr nIterator);
    /// <summary>
    /// __declspec(dllexport) struct DataPoolElementIterator_t* __cdecl DataPoolIterator_ArrayBegin(struct DataPoolIterator_t* nIterator);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolIterator_ArrayBegin(IntPtr nIterator);

    /// <summary>
    /// __declspec(dllexport) struct DataPoolElementIterator_t* __cdecl DataPoolIterator_ArrayEnd(struct DataPoolIterator_t* nIterator);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolIterator_ArrayEnd(IntPtr nIterator);

    /// <summary>
    /// __declspec(dllexport) int __cdecl DataPoolIterator_Compare(struct DataPoolIterator_t* nIterator1,struct DataPoolIterator_t* nIterator2);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern int DataPoolIterator_Compare(IntPtr nIterator1, IntPtr nIterator2);

    /// <summary>
    /// Advances the native iterator; its returned pointer is ignored by operator ++.
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolIterator_inc(IntPtr nIterator);

    /// <summary>
    /// __declspec(dllexport) struct DataPoolVariable_t* __cdecl DataPoolIterator_ToVariable(struct DataPoolIterator_t* nIterator);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolIterator_ToVariable(IntPtr nIterator);


    /// <summary>
    /// __declspec(dllexport) const char* __cdecl DataPoolIterator_Name(struct DataPoolIterator_t* nIterator,int* length);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolIterator_Name(IntPtr nIterator, ref int nLength);

    [DllImport(DataPool.IMPORT_NAME)]
    public static extern void DataPoolIterator_Release(IntPtr nIterator);

    public DataPoolIterator(IntPtr nIter) {
        this.cobj = nIter;
    }

    /// <summary>
    /// Each wrapper releases its own native iterator, so two wrappers must not share one handle.
    /// </summary>
    ~DataPoolIterator() {
        DataPoolIterator_Release(cobj);
    }

    /// <summary>
    /// 获得指向根迭代器
    /// </summary>
    public DataPoolIterator begin() {
        // Returns a new iterator over the members of the current variable, not a copy of this one.
        IntPtr ptr = DataPoolIterator_Begin(cobj);
        return new DataPoolIterator(ptr);
    }

    /// <summary>
    /// 获得指向根迭代器
    /// </summary>
    public DataPoolIterator end() {
        IntPtr ptr = DataPoolIterator_End(cobj);
        return new DataPoolIterator(ptr);
    }

    /// <summary>
    /// 获得数组迭代器
    /// </summary>
    public DataPoolElementIterator array_begin() {
        // Array iteration uses the element-iterator type, which can be subtracted to get a
        // position.
        IntPtr ptr = DataPoolIterator_ArrayBegin(cobj);
        return new DataPoolElementIterator(ptr);
    }

    /// <summary>
    /// 获得数组迭代器
    /// </summary>
    public DataPoolElementIterator array_end() {
        IntPtr ptr = DataPoolIterator_ArrayEnd(cobj);
        return new DataPoolElementIterator(ptr);
    }

    /// <summary>
    /// 获得当前迭代器指向变量的变量名
    /// </summary>
    /// <returns></returns>
    public string VariableName() {
        int length = 0;
        // length is filled by the native call and gives the exact number of ASCII bytes to copy.
        IntPtr ptr = DataPoolIterator_Name(cobj, ref length);
        Byte[] bytes = new Byte[length];
        Marshal.Copy(ptr, bytes, 0, length);
        return System.Text.Encoding.ASCII.GetString(bytes);
    }
    /// <summary>
    /// 获得当前迭代器指向变量
    /// </summary>
    public DataPoolVariable ToVariable() {
        // Each call wraps a new native variable pointer; its finalizer later queues it for
        // release.
        IntPtr ptr = DataPoolIterator_ToVariable(cobj);
        return new DataPoolVariable(ptr);
    }

    /**
    *	重载运算符
    */
    public override bool Equals(object obj) {
        if (this.GetType() != obj.GetType()) {
            return false;
        }
        // Equality follows the native compare: nonzero means the two iterators are at the same
        // position.
        return DataPoolIterator_Compare(this.cobj, (obj as DataPoolIterator).cobj) != 0 ? true : false;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    public static bool operator !=(DataPoolIterator it1, DataPoolIterator it2) {
        // True when the native compare returns zero, which is how for-loops detect reaching the
        // end iterator.
        return DataPoolIterator_Compare(it1.cobj, it2.cobj) == 0;
    }


    public static bool operator ==(DataPoolIterator it1, DataPoolIterator it2) {
        return DataPoolIterator_Compare(it1.cobj, it2.cobj) != 0 ? true : false;
    }


    public static DataPoolIterator operator ++(DataPoolIterator it) {
        // Mutates and returns the same instance. In a for-loop seeded with an existing iterator,
        // the loop variable aliases that iterator.
        DataPoolIterator_inc(it.cobj);
        return it;
    }
}

// 数据变量
public class DataPoolVariable {
    /// <summary>
    /// Native variable pointer; zero marks an invalid variable, as returned by failed queries and
    /// lookups.
    /// </summary>
    private IntPtr cobj;

    /// <summary>
    /// __declspec(dllexport) void __cdecl DataPoolVariable_Release(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern void DataPoolVariable_Release(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) DataPoolVariable_t* __cdecl DataPoolVariable_MemberOf(DataPoolVariable_t* nVariable,LPCSTR szMember);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_MemberOf(IntPtr nVariable, String szMember);

    /// <summary>
    /// __declspec(dllexport) DataPoolVariable_t* __cdecl DataPoolVariable_IndexOf(DataPoolVariable_t* nVariable,int nIndex);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_IndexOf(IntPtr nVariable, int nIndex);

    /// <summary>
    /// __declspec(dllexport) int __cdecl DataPoolVariable_ToInteger(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern int DataPoolVariable_ToInteger(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) float __cdecl DataPoolVariable_ToFloat(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern float DataPoolVariable_ToFloat(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport)void* __cdecl DataPoolVariable_ToStringA(DataPoolVariable_t* nVariable,const char** nString,int* length);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_ToStringA(IntPtr nVariable, ref IntPtr nString, ref int length);

    /// <summary>
    /// __declspec(dllexport)void* __cdecl DataPoolVariable_ToStringW(DataPoolVariable_t* nVariable,const wchar_t** nString,int* length);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_ToStringW(IntPtr nVariable, ref IntPtr nString, ref int length);

    /// <summary>
    /// __declspec(dllexport) int __cdecl DataPoolVariable_Length(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern int DataPoolVariable_Length(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) DataPoolIterator_t* __cdecl DataPoolVariable_Begin(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_Begin(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) DataPoolIterator_t* __cdecl DataPoolVariable_End(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_End(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) DataPoolElementIterator_t* __cdecl DataPoolVariable_ArrayBegin(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_ArrayBegin(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) DataPoolElementIterator_t* __cdecl DataPoolVariable_ArrayEnd(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_ArrayEnd(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) enum TypeCategory_e __cdecl DataPoolVariable_Category(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern DataPool.TypeCategory DataPoolVariable_Category(IntPtr nVariable);

    /// <summary>
    /// __declspec(dllexport) const char* __cdecl DataPoolVariable_Name(DataPoolVariable_t* nVariable,int* nLength);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern IntPtr DataPoolVariable_Name(IntPtr nVariable, ref int nLength);

    /// <summary>
    /// __declspec(dllexport) void __cdecl clstd_String_Free(const char* nString);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern void clstd_String_Free(IntPtr nString);

    /// <summary>
    /// __declspec(dllexport) bool __cdecl DataPoolVariable_IsDynamicArray(DataPoolVariable_t* nVariable);
    /// </summary>
    [DllImport(DataPool.IMPORT_NAME)]
    public static extern bool DataPoolVariable_IsDynamicArray(IntPtr nVariable);

    /// <summary>
    /// Takes the pointer as is, including zero.
    /// </summary>
    public DataPoolVariable(IntPtr _cobj) {
        this.cobj = _cobj;
    }

    ~DataPoolVariable() {
        // Valid pointers are queued for release by DataPool.ClearDataVariable rather than freed on
        // the finalizer thread.
        if (IsValid()) {
            DataPool.ReleaseDataVariable(cobj.ToInt64());
        }
        // Zeroed after queuing so the object reports invalid if it is touched again.
        cobj = IntPtr.Zero;
    }

    /// <summary>
    /// 对象是否有效
    /// </summary>
    public bool IsValid() {
        return !this.cobj.Equals(IntPtr.Zero);
    }

    public DataPoolVariable this[string strMember] {
        // Enables chained access such as var["anim"] or var[0]["id"]; each step wraps a new native
        // pointer.
        get { return MemberOf(strMember);  }
    }

    public DataPoolVariable this[int nIndex] {
        get { return IndexOf(nIndex); }
    }



    public DataPoolVariable MemberOf(String strMember) {
        // A missing member gives an invalid variable (zero pointer), which ElementDataSample
        // checks with varEquipmentEssence["xxx"].IsValid().
        return new DataPoolVariable(DataPoolVariable_MemberOf(this.cobj, strMember));
    }


    public DataPoolVariable IndexOf(int nIndex) {
        return new DataPoolVariable(DataPoolVariable_IndexOf(this.cobj, nIndex));
    }


    public int ToInterger() {
        // Forwards to the native integer conversion; ElementDataSample logs the result for a
        // string member under the label "(int)string name(=0)".
        return DataPoolVariable_ToInteger(this.cobj);
    }


    public float ToFloat() {
        return DataPoolVariable_ToFloat(this.cobj);
    }

    public string VariableName() {
        int length = 0;
        // length is filled with the byte count of the native name, and exactly that many bytes are
        // decoded as ASCII.
        IntPtr ptr = DataPoolVariable_Name(this.cobj, ref length);
        Byte[] bytes = new Byte[length];
        Marshal.Copy(ptr, bytes, 0, length);
        return System.Text.Encoding.ASCII.GetString(bytes);
    }

    public DataPool.TypeCategory GetTypeCategory() {
        // The native return value is cast directly to DataPool.TypeCategory.
        return DataPoolVariable_Category(this.cobj);
    }

    public bool IsDynamicArray() {
        return DataPoolVariable_IsDynamicArray(this.cobj);
    }



    public int GetLength() {
        // Element count from the native side; TryGetAnimEventByName calls this on every loop pass.
        return DataPoolVariable_Length(this.cobj);
    }



    public override string ToString() {
        IntPtr ptr = IntPtr.Zero; ;
        int length = 0;
        // ptr receives the UTF-16 text and length its character count. The returned pointer is the
        // allocation that must be freed.
        IntPtr result = DataPoolVariable_ToStringW(this.cobj, ref ptr, ref length);
        // UTF-16 uses two bytes per code unit, so 5 characters are read as 10 bytes. The copy
        // happens before the free on the next line, so the managed string outlives the native
        // buffer.
        string name = DataPoolVariable.IntPtrToStringW(ptr, length * 2);
        clstd_String_Free(result);
        return name;
    }

    public static string IntPtrToStringW(IntPtr pString, int nSize) {
        // nSize is a byte count; Encoding.Unicode reads it as little-endian UTF-16.
        Byte[] bytes = new Byte[nSize];
        Marshal.Copy(pString, bytes, 0, nSize);
        return System.Text.Encoding.Unicode.GetString(bytes);
    }

    public static string IntPtrToStringASCII(IntPtr pString, int nSize)
    {
        // nSize is a byte count, and each byte becomes one ASCII character.
        Byte[] bytes = new Byte[nSize];
        Marshal.Copy(pString, bytes, 0, nSize);
        return System.Text.Encoding.ASCII.GetString(bytes);
    }
    /// <summary>
    /// 获得第一个元素的迭代器
    /// </summary>
    public DataPoolIterator begin() {
        // Iterates the members of this variable, as EnumMember does for a struct element.
        IntPtr ret = DataPoolVariable_Begin(this.cobj);
        return new DataPoolIterator(ret);
    }

    /// <summary>
    /// 获得结束迭代器
    /// </summary>
    public DataPoolIterator end() {
        IntPtr ret = DataPoolVariable_End(this.cobj);
        return new DataPoolIterator(ret);
    }

    /// <summary>
    /// 首元素迭代器
    /// </summary>
    public DataPoolElementIterator array_begin() {
        // Iterates the elements of an array variable with the element-iterator type.
        IntPtr ret = DataPoolVariable_ArrayBegin(this.cobj);
        return new DataPoolElementIterator(ret);
    }

    /// <summary>
    /// 结束迭代器
    /// </summary>
    public DataPoolElementIterator array_end() {
        IntPtr ret = DataPoolVariable_ArrayEnd(this.cobj);
        return new DataPoolElementIterator(ret);
    }
}

/// <summary>
/// 数据池访问测试类
/// </summary>
public class TestDataPool : MonoBehaviour {

    /// <summary>
    /// Opens a pool relative to the Assets folder, reads scalars, vector fields and text by
    /// expression, lists top-level names, then releases the pool.
    /// </summary>
    private void test1() {
        DataPool testPool = new DataPool();
        testPool.Load("TestComplexArray.DTP", DataPool.DataPoolLoad.ReadOnly);
        DataPoolVariable var = testPool.Query("aDyn[2]");
        Debug.Log("aDyn[2]=" + var.ToInterger());
        DataPoolVariable varVertex = testPool.Query("sTestC.aVertices[0]");
        Debug.Log("sTestC.aVertices[0]=" + varVertex["x"].ToFloat() + "," +
            varVertex["y"].ToFloat() + "," +
            varVertex["z"].ToFloat());

        var = testPool.Query("DlgText[7]");
        Debug.Log("DlgText[7]=" + var);

        // Postfix ++ on this class assigns the same mutated instance back to it, so the pool's
        // cached begin iterator also advances.
        for (DataPoolIterator it = testPool.begin(), it_e = testPool.end(); it != it_e; it++) {
            Debug.Log(it.VariableName());
        }
        testPool.Release();
    }


    /// <summary>
    /// Same member dump as in DataAnimEvent, with the same in-place advance of itBegin.
    /// </summary>
    private void EnumMember(DataPoolIterator itBegin, DataPoolIterator itEnd) {
        Debug.Log("EnumMember");
        for (DataPoolIterator it = itBegin; it != itEnd; ++it) {
            DataPoolVariable var = it.ToVariable();
            Debug.Log(var.GetTypeCategory() + " " + var.VariableName() + "=" + var);
        }
    }
    private void EnumArray(DataPoolElementIterator itFirst, DataPoolElementIterator itLast) {
        // The clone walks the array while itFirst stays at the start, so cit - itFirst gives each
        // element's position, for example 2 on the third pass.
        for (DataPoolElementIterator cit = itFirst.Clone(); cit != itLast; ++cit) {
            Debug.Log(cit.VariableName() + "[" + (cit - itFirst) + "].id=" +
                cit.ToVariable()["id"].ToInterger());
            EnumMember(cit.begin(), cit.end());
        }
    }
    /// <summary>
    /// Shows key registration, reaching one member both by chained indexers and by a single query
    /// expression, member enumeration, validity checks, FindByKey and array enumeration.
    /// </summary>
    private void ElementDataSample() {
        DataPool poolEssence = new DataPool();
        poolEssence.Load("TestCompileFromFile.DTP", DataPool.DataPoolLoad.ReadOnly);

        // These registrations must come before FindByKey, which searches the "essence" space by
        // the registered "id" field.
        poolEssence.SetKeyOfArray("essence", "npc_essence", "id");
        poolEssence.SetKeyOfArray("essence", "loot_object_essence", "id");
        poolEssence.SetKeyOfArray("essence", "subobj_essence", "id");
        poolEssence.SetKeyOfArray("essence", "suite_essence", "id");
        poolEssence.SetKeyOfArray("essence", "normalitem_essence", "id");
        poolEssence.SetKeyOfArray("essence", "fusion_material_essence", "id");
        poolEssence.SetKeyOfArray("essence", "monster_essence", "id");
        poolEssence.SetKeyOfArray("essence", "addon_group_essence", "id");
        poolEssence.SetKeyOfArray("essence", "equipment_essence", "id");
        poolEssence.SetKeyOfArray("essence", "celebrity_elixir_essence", "id");

        DataPoolVariable varEquipmentEssence = poolEssence.Query("equipment_essence");
        Debug.Log(varEquipmentEssence.VariableName() + "[" + varEquipmentEssence.GetLength() + "]");

        // Same target as the next query expression, reached by chained indexers instead of one
        // expression string.
        varEquipmentEssence = varEquipmentEssence[10]["name"];
        Debug.Log(varEquipmentEssence.VariableName() + "=" + varEquipmentEssence);

        varEquipmentEssence = poolEssence.Query("equipment_essence[10].name");
        Debug.Log(varEquipmentEssence.VariableName() + "=" + varEquipmentEssence);

        varEquipmentEssence = poolEssence.Query("equipment_essence[10]");
        EnumMember(varEquipmentEssence.begin(), varEquipmentEssence.end());
        Debug.Log("IsValid(true):" + varEquipmentEssence.IsValid());
        Debug.Log("int:" + varEquipmentEssence["equip_type"].ToInterger() +
            ",string:" + varEquipmentEssence["equip_type"]);
        Debug.Log("(int)string name(=0):" + varEquipmentEssence["name"].ToInterger());
        Debug.Log("IsValid(=false):" + varEquipmentEssence["xxx"].IsValid());
        Debug.Log("IsValid(=false):" + varEquipmentEssence[10].IsValid());

        // FindByKey can return null, so the result is checked before use.
        varEquipmentEssence = poolEssence.FindByKey("essence", 12610);
        if (varEquipmentEssence != null) {
            Debug.Log("== FindByKey(" + varEquipmentEssence.VariableName() + ") ==");
            EnumMember(varEquipmentEssence.begin(), varEquipmentEssence.end());
            Debug.Log("== FindByKey ==");
        }
        varEquipmentEssence = poolEssence.FindByKey("essence", 12701);
        // FindByKey returns null when the key is absent.
        if (varEquipmentEssence != null)
            Debug.Log(varEquipmentEssence.VariableName());

        DataPoolVariable varSomeEssence = poolEssence.Query("loot_object_essence");
        Debug.Log(varSomeEssence.VariableName() + "[" + varSomeEssence.GetLength() + "]");
        // Each element of the array is logged with its position and id, followed by its members.
        EnumArray(varSomeEssence.array_begin(), varSomeEssence.array_end());
        // Releasing here also frees every variable pointer queued so far in the static map.
        poolEssence.Release();
    }

	// Use this for initialization
	void Start () {
        Debug.Log("start my test");
        // Start runs only ElementDataSample; test1 is not called from here.
        ElementDataSample();
	}
	
	// Update is called once per frame
	void Update () {

    }
}
