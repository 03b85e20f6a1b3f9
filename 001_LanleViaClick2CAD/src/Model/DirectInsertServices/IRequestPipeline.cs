/*
 * A pipeline that reports its state changes through an event and can be cancelled.
 */
using System;
using LanleVia.Click2CAD.DataTypes;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public interface IRequestPipeline
    {
        event EventHandler<PipelineStateChangedEventArgs> PipelineStateChanged;

        void Cancel();
    }
}
