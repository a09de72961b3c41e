namespace TALTETRA
{
    /// <summary>
    /// Designation type business layer.
    /// </summary>
    public interface IDesignationTypeBL
    {
        /// <summary>
        /// Retrieves a designation type by id
        /// </summary>
        /// <param name="designationTypeId"></param>
        /// <returns>Task<DesignationType></returns>
        Task<DesignationType> GetById(int designationTypeId);

        /// <summary>
        /// Retrieves designation type by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<List<DesignationType>></returns>
        Task<List<DesignationType>> GetByStatus(bool active);

        /// <summary>
        /// inserts a new designation type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Save(DesignationType obj);

        /// <summary>
        /// Updates on designation type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Update(DesignationType obj);

        /// <summary>
        /// Updates the active status of a designation type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> UpdateStatus(DesignationType obj);
    }
}
