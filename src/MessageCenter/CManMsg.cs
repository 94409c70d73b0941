/*
 * Builds SQL filter fragments that limit message IDs to those a user may see under a visibility
 * code. Both GetMsgInfo overloads first pass the name and department through EscapeSql, then
 * branch on seeregion. "0" unions public messages from others, messages addressed to the user or
 * department, and messages the user sent; "2" drops the public branch; "1" or any other code
 * returns an empty string. The result starts with " and ID in(", so it is appended after an
 * existing condition.
 */
using System;

namespace MessageCenter
{
    /// <summary>
    /// 修改消息管理SQL语句
    /// </summary>
    class CManMsg
    {
        /// <summary>
        /// 获取消息管理SQL
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="dept">部门</param>
        /// <param name="seeregion">可见范围</param>
        /// <param name="topnum">显示数量</param>
        /// <returns ></returns>
        public static string GetMsgInfo(string name, string dept, string seeregion, int topnum)
        {
            name = EscapeSql(name);
            dept = EscapeSql(dept);
            // Today as yyyy-MM-dd. A reminder dated today passes the <= tests below.
            string currentDate = DateTime.Now.ToString("yyyy-MM-dd");
            string strsql = "";
            switch (seeregion)
            {
                case "0"://没有权限看全部---按部门查看
                    strsql = " and ID in(";
                    // Each TOP ... ORDER BY branch sits in its own derived table because SQL
                    // Server rejects ORDER BY on a bare UNION member. With topnum 20 the three
                    // branches yield at most 60 IDs, and fewer once UNION removes duplicates.
                    strsql += " select * from ( ";
                    strsql += " select top " + topnum + " id from Messagelist where isprivate='0'  and Send!='" + name + "'";
                    // ShowBeforeRemind='0' keeps a message hidden until its RemindDate; '1' shows
                    // it at once.
                    strsql += " and (ShowBeforeRemind='1' or (ShowBeforeRemind='0' and RemindDate<='" + currentDate + "'))";
                    strsql += " order by id desc";
                    strsql += " ) as a";
                    strsql += " union  ";
                    strsql += " select * from ( ";
                    strsql += " select top " + topnum + " id from Messageaccept ";
                    strsql += " where  (accept ='" + name + "' or accept='" + dept + "') ";
                    strsql += " and (ShowBeforeRemind='1' or (ShowBeforeRemind='0' and RemindDate<='" + currentDate + "'))";
                    strsql += " order by id desc";
                    strsql += " ) as b";
                    strsql += " union  ";
                    strsql += " select * from ( ";
                    // The user's sent messages carry no reminder-date condition.
                    strsql += " select top " + topnum + " id from Messagelist where ";
                    strsql += " send='" + name + "'";
                    strsql += " order by id desc";
                    strsql += " ) as c";
                    strsql += " )";
                    break;
                case "1"://没有制定权限
                    // An empty string leaves the caller's query unfiltered.
                    break;
                case "2"://有权限制指定人员
                    strsql = " and ID in( ";
                    strsql += " select * from ( ";
                    strsql += " select top " + topnum + " id from Messagelist where  send='" + name + "' ";
                    strsql += " order by id desc";
                    strsql += " ) as a";
                    strsql += " union ";
                    strsql += " select * from ( ";
                    strsql += " select top " + topnum + " id from Messageaccept ";
                    strsql += " where (Accept ='" + name + "' or Accept='" + dept + "')";
                    strsql += " and (ShowBeforeRemind='1' or (ShowBeforeRemind='0' and RemindDate<='" + currentDate + "'))";
                    strsql += " order by id desc";
                    strsql += " ) as b";
                    strsql += " )";
                    break;
            }
            return strsql;
        }

        /// <summary>
        /// 获取消息管理SQL
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="dept">部门</param>
        /// <param name="inside">内部信息</param>
        /// <param name="seeregion">可见范围</param>
        /// <returns ></returns>
        public static string GetMsgInfo(string name, string dept, string inside, string seeregion)
        {
            // Unlike the other overload, this one has no TOP limit and no reminder-date check. It
            // adds the inside-message test on public messages instead.
            name = EscapeSql(name);
            dept = EscapeSql(dept);
            inside = EscapeSql(inside);
            string strsql = "";
            switch (seeregion)
            {
                case "0"://没有权限看全部---按部门查看
                    strsql = " and ID in(";
                    // A public message from another sender passes when OpenCrop='1', or when
                    // OpenCrop='0' and its InsideMsg equals inside.
                    strsql += " select  id from messagelist where isprivate='0' and Send !='" + name + "'";
                    //如果是内部信息，过滤
                    strsql += " and (OpenCrop='1' or (OpenCrop='0' and InsideMsg='" + inside + "')) ";
                    strsql += " union  ";
                    strsql += " select  id from messageaccept ";
                    strsql += " where accept ='" + name + "' or accept='" + dept + "'";
                    strsql += " union  ";
                    strsql += " select id from messagelist where ";
                    strsql += " send='" + name + "'";
                    strsql += " )";
                    break;
                case "1"://没有制定权限
                    break;
                case "2"://有权限制指定人员
                    strsql = " and ID in( ";
                    strsql += " select  id from messagelist where send='" + name + "' ";
                    strsql += " union ";
                    strsql += " select  id from messageaccept ";
                    strsql += " where accept ='" + name + "' or accept='" + dept + "'";
                    strsql += " )";
                    break;
            }
            return strsql;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL literal: O'Neil becomes
        /// O''Neil. Null stays null, and concatenating null yields an empty literal such as
        /// Send!=''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
