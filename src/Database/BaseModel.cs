using System;
using LiteDB;

namespace Galbetor.Database
{
    /// <summary>
    /// A record stored in LiteDB. EnableOpeartion binds it to its collection, after which it
    /// saves and deletes itself.
    /// </summary>
    public class BaseModel
    {
        public ObjectId Id { get; set; }
        private Action UpsertOperation, UpdataOperation, DeleteOperation;
        public static void EnableOpeartion<T>(ILiteCollection<T> collection, T model) where T : BaseModel
        {
            model.UpsertOperation = () => collection.Upsert(model);
            model.UpdataOperation = () => collection.Update(model);
            model.DeleteOperation = () => collection.Delete(model.Id);
        }
        public void Upsert() => UpsertOperation();
        public void Updata() => UpdataOperation();
        public void Delete() => DeleteOperation();
    }
}
