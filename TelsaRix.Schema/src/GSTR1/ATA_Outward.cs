/*
 * Declares an empty internal model class with no members.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR1
{
    class ATA_Outward
    {
    }
}
