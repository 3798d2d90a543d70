/*
 * Data classes for API users and the grid and schedule records linked to them, with the foreign
 * keys held as plain ints and the linked objects as virtual properties. ApiUsers is the hub: its
 * join classes (ApiUser_AttribVals, ApiUser_Schedules, ApiUsers_PlayBlocks) each carry both ids
 * plus references, and dmdb_Players points back at it. The grid classes form a tree: GRIDS holds
 * GRID_DAYS, each day places GRID_CLOCKS at hours through GRID_CLOCK_POS, and each clock lists
 * GRID_BLOCKS that point at PLAY_BLOCKS. Constructors that set up collections start them as empty
 * HashSets, so callers can add rows without a null check. Required and StringLength annotations
 * give the text limits wherever validation runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MediaIntegration.BL.DataModels
{
    /// <summary>
    /// An API user, identified by name (required, up to 128 chars) and apiKey (required, up to 256
    /// chars).
    /// </summary>
    public class ApiUsers
    {
        public int id { get; set; }
        [Required]
        [StringLength(128)]
        public string name { get; set; }
        [StringLength(1024)]
        public string details { get; set; }
        /// <summary>
        /// Left unset, this holds ApiUserType.None, the enum's value 0.
        /// </summary>
        public MediaIntegration.BL.Models.ApiUserType type { get; set; }
        [Required]
        [StringLength(256)]
        public string apiKey { get; set; }
        /// <summary>
        /// networkId, covenanteeId and phCategoryId are nullable, so a user can exist without any
        /// of these links; covenanteeId pairs with the covenantee reference below.
        /// </summary>
        public Nullable<int> networkId { get; set; }
        public Nullable<int> covenanteeId { get; set; }
        public virtual mp_covenantees covenantee { get; set; }
        /// <summary>
        /// Unlike the other strings, configJson has no length limit, so it can hold a whole
        /// serialised document.
        /// </summary>
        public string configJson { get; set; }
        public Nullable<int> phCategoryId { get; set; }
        /// <summary>
        /// An int rather than a bool; nothing here gives its values a meaning.
        /// </summary>
        public int deleted { get; set; }
        public bool canReadAnyPh { get; set; }
        /// <summary>
        /// A single attribute value, kept alongside the ApiUser_AttribVals collection, which can
        /// link many.
        /// </summary>
        public virtual ATTRIB_VALS ATTRIB_VALS { get; set; }
        public virtual ICollection<ApiUser_AttribVals> ApiUser_AttribVals { get; set; }
        public virtual ICollection<ApiUser_Schedules> ApiUser_Schedules { get; set; }
        public virtual ICollection<ApiUsers_PlayBlocks> ApiUsers_PlayBlocks { get; set; }
        public virtual ICollection<dmdb_Players> dmdb_Players { get; set; }

        /// <summary>
        /// All four collections start empty, so an unsaved user can gain rows at once; ATTRIB_VALS
        /// is not a collection and stays null.
        /// </summary>
        public ApiUsers()
        {
            this.ApiUser_AttribVals = new HashSet<ApiUser_AttribVals>();
            this.ApiUsers_PlayBlocks = new HashSet<ApiUsers_PlayBlocks>();
            this.ApiUser_Schedules = new HashSet<ApiUser_Schedules>();
            this.dmdb_Players = new HashSet<dmdb_Players>();
        }
    }

    /// <summary>
    /// Links a user to a play block by id; only the user side has a reference, so play_block_id
    /// stays a bare number here.
    /// </summary>
    public class ApiUsers_PlayBlocks
    {
        public int id { get; set; }
        public int api_user_id { get; set; }
        public int play_block_id { get; set; }

        public virtual ApiUsers ApiUsers { get; set; }
    }

    public class ApiUser_AttribVals
    {
        public int id { get; set; }
        public int apiUserId { get; set; }
        public int attribValsId { get; set; }

        public virtual ApiUsers apiUser { get; set; }
        public virtual ATTRIB_VALS attribVals { get; set; }
    }

    /// <summary>
    /// Ties one user to one schedule under one tariff scale; all three ids are non-nullable, so
    /// each row needs all three.
    /// </summary>
    public class ApiUser_Schedules
    {
        public int id { get; set; }
        public int apiUserId { get; set; }
        public int scheduleId { get; set; }
        public int tariffScaleId { get; set; }

        public virtual ApiUsers ApiUsers { get; set; }
        public virtual SCHEDULES SCHEDULES { get; set; }
        public virtual mp_tariff_scales mp_tariff_scales { get; set; }
    }

    /// <summary>
    /// An attribute value with a required Name of up to 260 chars and a Solrovan.MediaType; attr_id
    /// is a bare id with no reference.
    /// </summary>
    public class ATTRIB_VALS
    {
        /// <summary>
        /// Only ApiUser_AttribVals is created here; the ApiUsers collection is left for the caller
        /// to assign.
        /// </summary>
        public ATTRIB_VALS()
        {
            this.ApiUser_AttribVals = new HashSet<ApiUser_AttribVals>();
        }

        public int id { get; set; }
        [Required]
        [StringLength(260)]
        public string Name { get; set; }
        public Solrovan.MediaType Type { get; set; }
        public int attr_id { get; set; }

        public virtual ICollection<ApiUsers> ApiUsers { get; set; }
        public virtual ICollection<ApiUser_AttribVals> ApiUser_AttribVals { get; set; }
    }

    /// <summary>
    /// apiUserId is nullable, so a player row can exist without an owning user.
    /// </summary>
    public class dmdb_Players
    {
        public int id { get; set; }
        public Nullable<int> apiUserId { get; set; }
        public string extPlayerId { get; set; }
        public string name { get; set; }
        public bool isBase { get; set; }
        public bool isInternetStreamMode { get; set; }

        public virtual ApiUsers apiUser { get; set; }
    }

    /// <summary>
    /// Root of a grid tree; its schedule and network are optional, and bdate and last_changed_dt
    /// may be null.
    /// </summary>
    public class GRIDS
    {
        public GRIDS()
        {
            this.GRID_DAYS = new HashSet<GRID_DAYS>();
        }

        public int id { get; set; }
        public Nullable<System.DateTime> bdate { get; set; }
        public string name { get; set; }
        public Nullable<int> schedule_id { get; set; }
        public Nullable<int> network_id { get; set; }
        public Nullable<System.DateTime> last_changed_dt { get; set; }

        public virtual NETWORKS network_ { get; set; }
        public virtual SCHEDULES schedule_ { get; set; }
        public virtual ICollection<GRID_DAYS> GRID_DAYS { get; set; }
    }

    public class GRID_BLOCKS
    {
        public int id { get; set; }
        public int clock_id { get; set; }
        public int play_block_id { get; set; }

        public virtual GRID_CLOCKS clock_ { get; set; }
        public virtual PLAY_BLOCKS play_block_ { get; set; }
    }

    public class GRID_CLOCKS
    {
        public GRID_CLOCKS()
        {
            this.GRID_BLOCKS = new HashSet<GRID_BLOCKS>();
            this.GRID_CLOCK_POS = new HashSet<GRID_CLOCK_POS>();
        }

        public int id { get; set; }
        public string name { get; set; }
        public Nullable<int> sch_id { get; set; }
        public Nullable<int> network_id { get; set; }

        public virtual NETWORKS network_ { get; set; }
        public virtual SCHEDULES sch_ { get; set; }
        public virtual ICollection<GRID_BLOCKS> GRID_BLOCKS { get; set; }
        public virtual ICollection<GRID_CLOCK_POS> GRID_CLOCK_POS { get; set; }
    }

    /// <summary>
    /// Places one clock in one day at hour_num; no range is set on hour_num here.
    /// </summary>
    public class GRID_CLOCK_POS
    {
        public int id { get; set; }
        public int day_id { get; set; }
        public int clock_id { get; set; }
        public int hour_num { get; set; }

        public virtual GRID_CLOCKS clock_ { get; set; }
        public virtual GRID_DAYS day_ { get; set; }
    }

    /// <summary>
    /// A day rule for a grid. All four selectors are nullable, and nothing in this class requires
    /// any combination of them.
    /// </summary>
    public class GRID_DAYS
    {
        public GRID_DAYS()
        {
            this.GRID_CLOCK_POS = new HashSet<GRID_CLOCK_POS>();
        }

        public int id { get; set; }
        public int grid_id { get; set; }
        public Nullable<int> week_day { get; set; }
        public Nullable<int> month_num { get; set; }
        public Nullable<int> month_day { get; set; }
        public Nullable<int> week { get; set; }

        public virtual GRIDS grid_ { get; set; }
        public virtual ICollection<GRID_CLOCK_POS> GRID_CLOCK_POS { get; set; }
    }

    /// <summary>
    /// A play block, timed by b_time and dur as plain ints; runtime_ms and broadcast_id may be
    /// null.
    /// </summary>
    public class PLAY_BLOCKS
    {
        public PLAY_BLOCKS()
        {
            this.GRID_BLOCKS = new HashSet<GRID_BLOCKS>();
        }

        public int id { get; set; }
        public int b_time { get; set; }
        public int dur { get; set; }
        public int type { get; set; }
        public string name { get; set; }
        public Nullable<int> runtime_ms { get; set; }
        public Nullable<int> broadcast_id { get; set; }

        public virtual ICollection<GRID_BLOCKS> GRID_BLOCKS { get; set; }
    }

    /// <summary>
    /// A covenantee owned by one USERS row through users_id, with a required name of up to 100
    /// chars.
    /// </summary>
    public class mp_covenantees
    {
        public int id { get; set; }
        public int users_id { get; set; }
        [Required]
        [StringLength(100)]
        public string name { get; set; }

        public virtual USERS USERS { get; set; }
    }

    /// <summary>
    /// A tariff scale that may belong to a network; ApiUser_Schedules rows refer to it by
    /// tariffScaleId.
    /// </summary>
    public class mp_tariff_scales
    {
        public int id { get; set; }
        public Nullable<int> network_id { get; set; }
        [StringLength(128)]
        public string name { get; set; }

        public virtual NETWORKS NETWORKS { get; set; }
        public virtual ICollection<ApiUser_Schedules> ApiUser_Schedules { get; set; }

        public mp_tariff_scales()
        {
            this.ApiUser_Schedules = new HashSet<ApiUser_Schedules>();
        }
    }

    /// <summary>
    /// A network with a required name of up to 64 chars, owning schedules and tariff scales.
    /// </summary>
    public class NETWORKS
    {
        public int id { get; set; }
        [Required]
        [StringLength(64)]
        public string name { get; set; }

        public virtual ICollection<SCHEDULES> SCHEDULES { get; set; }
        public virtual ICollection<mp_tariff_scales> mp_tariff_scales { get; set; }

        public NETWORKS()
        {
            this.SCHEDULES = new HashSet<SCHEDULES>();
            this.mp_tariff_scales = new HashSet<mp_tariff_scales>();
        }
    }

    /// <summary>
    /// A schedule with a required name of up to 128 chars and an optional network.
    /// </summary>
    public class SCHEDULES
    {
        public int id { get; set; }
        [Required]
        [StringLength(128)]
        public string name { get; set; }
        public Nullable<int> network_id { get; set; }

        public virtual ICollection<ApiUser_Schedules> ApiUser_Schedules { get; set; }
        public virtual NETWORKS NETWORKS { get; set; }

        public SCHEDULES()
        {
            this.ApiUser_Schedules = new HashSet<ApiUser_Schedules>();
        }
    }

    /// <summary>
    /// A login account (Login up to 64 chars, FullName up to 128) owning its covenantees.
    /// </summary>
    public class USERS
    {
        public int id { get; set; }
        [Required]
        [StringLength(64)]
        public string Login { get; set; }
        [Required]
        [StringLength(128)]
        public string FullName { get; set; }

        public virtual ICollection<mp_covenantees> mp_covenantees { get; set; }

        public USERS()
        {
            this.mp_covenantees = new HashSet<mp_covenantees>();
        }
    }
}
