namespace ValriRa.common.interface1
{
    /// <summary>
    /// What an order page asks of the window that hosts it after a document changed.
    /// </summary>
    public interface IOrderPageOutInterface<T>
    {
        void ZfSuccess(bool reuse);

        void ReloadEntity();

        void RemoveCurrentAndReload();

        void EntityUpdated(T entity);
    }
}
