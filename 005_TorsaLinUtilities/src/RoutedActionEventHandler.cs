namespace TorsaLin.Utilities
{
    /// <summary>
    /// 路由事件委托
    /// </summary>
    public delegate void RoutedActionEventHandler<T>(object sender, RoutedActionEventArgs<T> e);
}
