namespace YUtil.YStruct
{
    /// <summary>
    /// 线性表Collection<T>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IListDS<T>
    {

        //查找类函数
        /// <summary>
        /// 返回线性表的元素个数 
        /// </summary>
        /// <returns></returns>
        int GetLenght();
    
        //定位类函数
        /// <summary>
        /// 清空线性表 
        /// </summary>
        void Clear();

        /// <summary>
        /// 线性表是否为空线性空 
        /// </summary>
        /// <returns></returns>
        bool IsEmpty();

        /// <summary>
        /// 线性表是否已满 
        /// </summary>
        /// <returns></returns>
        bool IsFull();

        
                     //线性表的读/写操作
        /// <summary>
        /// 在线性表的末尾添加元素 
        /// </summary>
        /// <param name="item"></param>
        void Append(T item);

        /// <summary>
        /// 在线性表的第i个位置插入新元素 
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        void Insert( int i);


        /// <summary>
        /// 从线性表中删除第i个元素并返回该元素的值 
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        T Delete( int i);


        /// <summary>
        /// 读取线性表的第i个元素 
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        T GetElem(int i);

        /// <summary>
        /// 按值查找线性表中的某一值 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        int Locate(T value);
    }
}
