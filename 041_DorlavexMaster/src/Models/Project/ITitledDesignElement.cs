/*
 * Design element with a title and a nullable global GUID.
 */
using System;
namespace Dorlavex.Master.Models.Project
{
    public interface ITitledDesignElement
    {
        Guid? GlobalID { get; set; }
        string Title { get; set; }
    }
}
