using System;

namespace Branelor.DataStream
{
    /// <summary>
    /// a stream of a recording with its entities
    /// </summary>
    /// <typeparam name="TEntity">kind of entity</typeparam>
    /// <typeparam name="TSubType">kind of DataSubType</typeparam>
    public class InfoStream<TEntity, TSubType> where TEntity : InfoEntity
    {
        public Guid Stream { get; set; }

        public enStreamType StreamType { get; set; }

        public TSubType DataSubType { get; set; }

        public string Label { get; set; } = "";

        /// <summary>
        /// stream the data was derived from
        /// </summary>
        public Guid SourceStream { get; set; }

        public InfoEntities<TEntity> Entities { get; } = new InfoEntities<TEntity>();
    }
}
