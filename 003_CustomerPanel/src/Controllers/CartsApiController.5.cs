using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using CustomerPanel.Data;
using CustomerPanel.Models;
using CustomerPanel.Security;
using Insight.Database;
using Newtonsoft.Json;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Carts")]
    public class CartsApiController : ApiController
    {
        [Route("get")]
        public async Task<IHttpActionResult> Get([FromUri] PageParameters data)
        {
            // The cast assumes the request is authenticated with a CpIdentity. Any other identity
            // type throws an InvalidCastException here.
            var user = (CpIdentity)User.Identity;
            var idCustomerOwner = user.OwnerId;
            var wallet = user.Wallet;

            // Zero or negative owner and wallet ids are sent as null. The stored procedure then
            // presumably does not filter on that column; this assumption rests only on the
            // parameter mapping.
            var result = await Db.Report.GetCartsListAsync(new
            {
                Filter = data.Filter,
                CustomerOwner = idCustomerOwner > 0 ? idCustomerOwner : (int?)null,
                Customer = wallet > 0 ? wallet : (int?)null,
                PageParams = data
            }.ToSqlProcedureParameters());
            // The procedure's first result row carries the status and header fields.
            // FirstOrDefault yields null on an empty result, and reading Result would then throw
            // at run time, because info is dynamic.
            dynamic info = result.PureResult.FirstOrDefault();
            int report = info.Result;
            // Only a Result of 1 builds the cart list. Every other value returns just the
            // procedure's Message, with an HTTP 200 status.
            if (report == 1)
            {
                // One group per cart: every cart-level column forms the key, so two rows of the
                // same cart that differ in any of these columns, for example Balance or Fee,
                // become separate entries. Each group's element selector keeps only the line-level
                // columns.
                var students = result.GroupBy(
                    (row) => new
                    {
                        row.ObiNo,
                        row.No,
                        row.Sh,
                        row.IsHoghughi,
                        row.CurState,
                        row.Balance,
                        row.StiQRCode,
                        row.ReIssueCount,
                        row.Factors,
                        row.Fee
                    },
                    row => new
                    {
                        row.StCode,
                        row.Name,
                        row.DetailTypeDesc,
                        row.Disct,
                        row.NetPrice,
                        row.Price,
                        row.ClassCode,
                        row.FormPrintDesc,
                        row.FormPrintNo,
                        row.PrmCode,
                        row.Pic,
                        row.StClassTypeDesc,
                        row.FactorNo,
                        row.NationalCode,
                        row.FatherName,
                        row.MotherName,
                        row.BrithDate,
                        row.UniversalCode,
                        row.BankTypeId,
                        row.GenderDesc,
                        row.CordPrintDesc,
                        row.CordPrintNo,
                        row.ManzelatDesc,
                        row.MobileNo,
                        row.MasterTypeDesc,
                        row.Color,
                        row.Type,
                        row.ExamStartDate,
                        row.ExamStartTime,
                        row.ExamEndDate,
                        row.ExamEndTime,
                        row.LessonEndDate,
                        row.LessonEndTime,
                        row.LessonStartDate,
                        row.LessonStartTime,
                        row.LessonName,
                        row.PTitle,
                        row.PCode,
                        row.PTitle2,
                        row.Company,
                        row.Place1Title,
                        row.Place2Title,
                        row.PlaceTime,
                        row.NetPrice2
                    }).OrderBy(s => s.Key.ObiNo).Select(row => new
                    {
                        ObiNo = row.Key.ObiNo,
                        No = row.Key.No,
                        Sh = row.Key.Sh,
                        IsHoghughi = row.Key.IsHoghughi,
                        CurState = row.Key.CurState,
                        Balance = row.Key.Balance,
                        StiQRCode = row.Key.StiQRCode,
                        ReIssueCount = row.Key.ReIssueCount,
                        Factors = row.Key.Factors,
                        Fee = row.Key.Fee,
                        Detail =
                          row.Select(
                                i =>
                                    new
                                    {
                                        StCode = i.StCode,
                                        Name = i.Name,
                                        DetailTypeDesc = i.DetailTypeDesc,
                                        Disct = i.Disct,
                                        NetPrice = i.NetPrice,
                                        Price = i.Price,
                                        ClassCode = i.ClassCode,
                                        FormPrintDesc = i.FormPrintDesc,
                                        FormPrintNo = i.FormPrintNo,
                                        PrmCode = i.PrmCode,
                                        Pic = i.Pic,
                                        StClassTypeDesc = i.StClassTypeDesc,
                                        FactorNo = i.FactorNo,
                                        NationalCode = i.NationalCode,
                                        FatherName = i.FatherName,
                                        MotherName = i.MotherName,
                                        BrithDate = i.BrithDate,
                                        UniversalCode = i.UniversalCode,
                                        BankTypeId = i.BankTypeId,
                                        CordPrintDesc = i.CordPrintDesc,
                                        CordPrintNo = i.CordPrintNo,
                                        GenderDesc = i.GenderDesc,
                                        ManzelatDesc = i.ManzelatDesc,
                                        MobileNo = i.MobileNo,
                                        MasterTypeDesc = i.MasterTypeDesc,
                                        Color = i.Color,
                                        Type = i.Type,
                                        ExamStartDate = i.ExamStartDate,
                                        ExamStartTime = i.ExamStartTime,
                                        ExamEndDate = i.ExamEndDate,
                                        ExamEndTime = i.ExamEndTime,
                                        LessonEndDate = i.LessonEndDate,
                                        LessonEndTime = i.LessonEndTime,
                                        LessonStartDate = i.LessonStartDate,
                                        LessonStartTime = i.LessonStartTime,
                                        LessonName = i.LessonName,
                                        PTitle = i.PTitle,
                                        PCode = i.PCode,
                                        PTitle2 = i.PTitle2,
                                        Company = i.Company,
                                        Place1Title = i.Place1Title,
                                        Place2Title = i.Place2Title,
                                        PlaceTime = i.PlaceTime,
                                        NetPrice2 = i.NetPrice2
                                    }
                                )
                            .ToArray()
                    }).Select(row => ToExpando(row)).ToList();

                foreach (dynamic stuModel in students)
                {
                    // The flag is set to true for every cart; nothing on the server changes it.
                    stuModel.ShowDetail = true;
                    IEnumerable<dynamic> details = stuModel.Detail;

                    // IsHoghughi is compared to 0, so the column must arrive as a numeric value; a
                    // bool or a string would fail this dynamic comparison.
                    var isHoghughi = stuModel.IsHoghughi != 0;
                    var allForms = false;
                    if (!isHoghughi)
                    {
                        // Only non-hoghughi carts are checked; when every line is one of the three
                        // form types, the cart total is taken from Balance, not from the line
                        // sums. Note that All() is true for a cart with no lines at all, so an
                        // empty non-hoghughi cart also takes this path.
                        if (details.All(
                            i => i.DetailTypeDesc == "فرم برگزاری" || i.DetailTypeDesc == "فرم دفترچه" || i.DetailTypeDesc == "فرم کارت"))
                        {
                            stuModel.Total = stuModel.Balance;
                            allForms = true;
                        }
                    }

                    // Detail is rebuilt as a fixed list of category buckets. A line that matches
                    // no bucket's filter does not appear in the output at all. A line can appear
                    // in more than one bucket only if the filters overlap; the three course
                    // buckets split on isHoghughi and on PrmCode being zero, so each course line
                    // falls into exactly one of them.
                    stuModel.Detail = new dynamic[]
                                          {
                                              new
                                                  {
                                                      key = Resources.Resources.EducationalGoods,
                                                      value =
                                            from i in details
                                            where i.DetailTypeDesc == "هزینه ثبت نام" || i.DetailTypeDesc == "دفترچه و بروشور" || i.DetailTypeDesc == "نشریات علمی وتحقیقاتی" ||
                                                     i.DetailTypeDesc == "سایر کتاب ها" || i.DetailTypeDesc == "شارژ حساب فرآگیر" || i.DetailTypeDesc == "فرم دفترچه" || i.DetailTypeDesc == "فرم کارت" ||
                                                     i.DetailTypeDesc == "کارت ورود به جلسه" 
                                            select new
                                                {
                                                    code = i.StCode,
                                                    desc=i.Name,
                                                    value =
                                          info.DiscountIsDetail == 1 ? "-" : (isHoghughi ? i.NetPrice : i.Disct),
                                                    price = i.Price,
                                                    net = i.NetPrice,
                                                    ShowMenu = info.DiscountIsDetail == 1 && !isHoghughi
                                                
                                                }
                                                 
                                                  },
                                              new
                                                  {
                                                      key = Resources.Resources.Courses,
                                                      value =
                                            from i in details
                                            where
                                                i.DetailTypeDesc == "دوره" && isHoghughi == false &&
                                                i.PrmCode != 0
                                            select new
                                                {
                                                
                                                     code = i.StCode,
                                                    desc=i.Name,
                                                                value =
                                          info.DiscountIsDetail == 1 ? "-" : (isHoghughi ? i.NetPrice : i.Disct),
                                                    price = i.Price,
                                                    net = i.NetPrice,
                                                       sClassCode = i.ClassCode,
                                                        ShowMenu = info.DiscountIsDetail == 1 && !isHoghughi
                                                
                                                }
                                                },
                                   new
                                           {
                                               key = Resources.Resources.Courses,
                                               value =
                                          from i in details
                                          where
                                              i.DetailTypeDesc == "دوره" && isHoghughi == true &&
                                              i.PrmCode != 0
                                          select new
                                                {
                                                    code = i.StCode,
                                                    desc=i.Name,
                                                 
                                                    value =
                                          info.DiscountIsDetail == 1 ? "-" : (isHoghughi ? i.NetPrice : i.Disct),
                                                    price = i.Price,
                                                    net = i.NetPrice,
                                                       sClassCode = i.ClassCode,
                                                        ShowMenu = info.DiscountIsDetail == 1 && !isHoghughi
                                                }
                                       },
                                              new
                                                  {
                                                      key = Resources.Resources.Courses,
                                                      value =
                                            from i in details
                                            where
                                              i.DetailTypeDesc == "دوره" && i.PrmCode == 0
                                            select new
                                                {
                                                    code = i.StCode,
                                                    desc=i.Name,
                                                    value =                                          info.DiscountIsDetail == 1 ? "-" : (isHoghughi ? i.NetPrice : i.Disct),                                            price = i.Price,
                                                 
                                                    net = i.NetPrice,
                                                                                                        ShowMenu = info.DiscountIsDetail == 1 && !isHoghughi
 
                                                }
                                                  },
                                              new
                                                  {
                                                      key = Resources.Resources.Exams,
                                                      value =
                                            from i in details
                                            where
                                                i.DetailTypeDesc == "کارت شرکت در آزمون" &&
                                               (isHoghughi == false || (from row in details
                                where
                                    row.DetailTypeDesc == "کارت شرکت در آزمون" && row.StClassTypeDesc == "جزوات"
                                select 1).Sum() > 0)

                                            select new
                                                {
                                                    code = i.StCode,
                                                    desc=i.Name,
                                                    value =
                                          info.DiscountIsDetail == 1 ? "-" : (isHoghughi ? i.NetPrice : i.Disct),                                            price = i.Price,
                                                    net = i.NetPrice,
                                                     type = isHoghughi ? "3" : "4",
                                                      ShowMenu = info.DiscountIsDetail == 1 && !isHoghughi
 
                                                }
                                                  },
                                              new
                                                  {
                                                      key = Resources.Resources.Sticker,
                                                      value =
                                            from i in details
                                            where
                                                i.DetailTypeDesc == "برچسب" &&
                                                (isHoghughi == false ||
                                                 ((from row in details
                                                where
                                                    row.DetailTypeDesc == "برچسب" && row.PrmCode != 0
                                                select 1).Sum() > 0))
                                            select new
                                                {
                                                    code = i.StCode,
                                desc=i.Name,
                                                
                                                    value =
                                          info.DiscountIsDetail == 1 ? "-" : (isHoghughi ? i.NetPrice : i.Disct),                                            price = i.Price,
                                                 
                                                    net = i.NetPrice,
                                                                                                        ShowMenu = info.DiscountIsDetail == 1 && !isHoghughi
 
                                                }
                                                  },
                                          }
                                          .Where(i => ((IEnumerable<dynamic>)i.value).Any())
                                          .Select(i =>
                                              i.key == Resources.Resources.Courses && allForms
                                                  ? new
                                                        {
                                                            i.key,
                                                            i.value,
                                                            total = ((IEnumerable<dynamic>)i.value).Sum(t => (long)t.net),
                                                            
                                                                    modify = false,
                                                                                                       
                                                                                                       modifyTitle = (string)null,
                                                                                                       
                                                                                                       discount = (string)null
                                                        }
                                                  : new
                                                        {
                                                            i.key,
                                                            i.value,
                                                            
                                                            total =
                                                          ((IEnumerable<dynamic>)i.value).Sum(
                                                              t =>
                                                              (i.key != Resources.Resources.Exams && isHoghughi
                                                                   ? (long)t.price
                                                                   : (long)t.net)),
                                                            modify = false,
                                                            modifyTitle = (string)null,
                                                            discount = (string)null
                                                        });
                }
                // perNo is converted to Persian digits, and EndCal is converted to a Shamsi date
                // string. Convert.ToDateTime(null) returns DateTime.MinValue, so a null EndCal
                // still produces a value rather than an exception.
                return
                    Ok(
                        new
                        {
                            perNo = Helper.ConvertEnglishNumbersToPersian(info.PerNo.ToString()),
                            docNo = info.DocNo,
                            EndCal = Convert.ToDateTime((object)info.EndCal).ToShamsi(),
                            expire = info.Expire,
                            perCode = info.PerCode,
                            students
                        });
            }

            return Ok(new { report = info.Message });
        }

        /// <summary>
        /// Copies the public properties of an anonymous object into an ExpandoObject. Anonymous
        /// types are read-only, and the loop below must add ShowDetail and Total and replace
        /// Detail. Nested Detail items stay anonymous objects and are not converted.
        /// </summary>
        private static dynamic ToExpando(object source)
        {
            IDictionary<string, object> expando = new ExpandoObject();
            foreach (var property in source.GetType().GetProperties())
            {
                expando[property.Name] = property.GetValue(source);
            }

            return expando;
        }
    }
}
