/*
 * Five object kinds, implicitly numbered from Controller as 0 to File as 4, so reordering changes
 * their values.
 */
namespace CaoProv.BRILANIX.Velvenor
{
    public enum ParentObjectType
    {
        Controller,
        Task,
        Robot,
        Extension,
        File
    }
}
