/*
 * Reads and writes mail templates by calling stored procedures on the TALTETRA connection string
 * directly through IDbHelper, with no separate DAL. The three reads share GetList, which builds
 * one MailTemplate per reader row. Writes read the procedure's scalar as an int and report true
 * when it is above 0.
 */
using Data.Access;
using TALTETRA.Config;

namespace MailCommunication
{
    public interface IMailTemplateBL
    {
        Task<List<MailTemplate>> GetMasterTemplates(bool active, bool master);
        Task<List<MailTemplate>> GetByStatus(bool active);
        Task<MailTemplate> GetById(int mailId);
        Task<bool> Save(MailTemplate obj);
        Task<bool> Update(MailTemplate obj);
        Task<bool> UpdateStatus(MailTemplate obj);
    }

    /// <summary>
    /// The mail templates, stored in the database. Save and Update give false when the name is
    /// already taken.
    /// </summary>
    public class MailTemplateBL : IMailTemplateBL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public MailTemplateBL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<List<MailTemplate>> GetMasterTemplates(bool active, bool master) =>
            await GetList("Proc_MailTemplate_GetMaster", active, master);

        public async Task<List<MailTemplate>> GetByStatus(bool active) =>
            await GetList("Proc_MailTemplate_GetByStatus", active);

        public async Task<MailTemplate> GetById(int mailId) =>
            (await GetList("Proc_MailTemplate_GetById", mailId)).FirstOrDefault() ?? new MailTemplate();

        public async Task<bool> Save(MailTemplate obj) =>
            (int)await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_MailTemplate_Insert",
                obj.TemplateId, obj.MailName, obj.Subject, obj.Body, obj.IsMaster, obj.CreatedBy) > 0;

        public async Task<bool> Update(MailTemplate obj) =>
            (int)await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_MailTemplate_Update",
                obj.MailId, obj.TemplateId, obj.MailName, obj.Subject, obj.Body, obj.IsMaster, obj.UpdatedBy) > 0;

        public async Task<bool> UpdateStatus(MailTemplate obj) =>
            (int)await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_MailTemplate_UpdateStatus",
                obj.MailId, obj.Active, obj.UpdatedBy) > 0;

        private async Task<List<MailTemplate>> GetList(string spName, params object[] values)
        {
            var dataList = new List<MailTemplate>();
            // The using block disposes the reader once every row is read, so callers receive a
            // detached list, and an empty result gives an empty list.
            using (IDataReader rw = await dal.ExecuteReader(config.TALTETRAConnectionString, spName, values))
            {
                while (rw.Read())
                {
                    dataList.Add(new MailTemplate
                    {
                        MailId = (int)rw["MailId"],
                        TemplateId = rw["TemplateId"] != DBNull.Value ? (int)rw["TemplateId"] : null,
                        MailName = (string)rw["MailName"],
                        Subject = (string)rw["Subject"],
                        Body = (string)rw["Body"],
                        IsMaster = (bool)rw["IsMaster"],
                        Active = (bool)rw["Active"]
                    });
                }
            }
            return dataList;
        }
    }
}
