/*
 * Lists comment types for an active flag by walking the data-layer reader row by row and mapping
 * each row to a CommentType. No rows gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class CommentTypeBL : ICommentTypeBL
    {
        private readonly ICommentTypeDAL dal;
        public CommentTypeBL(ICommentTypeDAL _dal)
        {
            dal = _dal;
        }
        public async Task<List<CommentType>> GetByStatus(bool active)
        {
            List<CommentType> dataList = new List<CommentType>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        /// <summary>
        /// The direct casts need Active, id and name to be non-null and of exactly bool, int and
        /// string. A DBNull or a differing numeric type throws InvalidCastException.
        /// </summary>
        private static CommentType GetRow(IDataRecord rw)
        {
            CommentType obj = new CommentType()
            {
                Active = (bool)rw["Active"],
                CommentTypeId = (int)rw["CommentTypeId"],
                CommentTypeName = (string)rw["CommentTypeName"],
            };
            return obj;
        }
    }
}
