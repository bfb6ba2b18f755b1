using System.Windows;
using ValriRa.app;
using ValriRa.common.interval;
using ValriRa.common.mqtt;
using ValriRa.common.service;
using ValriRa.login.window;
using ValriRa.login.window.billRecord;
using ValriRa.result;
using ValriRa.sale.service;
using ValriRa.selfhelppayment;
using ValriRa.selfhelppayment.window;
using ValriRa.selfsell.cti.offline;
using ValriRa.selfsell.window.call;
using ValriRa.service.log;
using ValriRa.supply;
using ValriRa.system.thread;
using ValriRa.upgrade;
using ValriRa.vip;

namespace ValriRa.common.utils
{
    public class ControlStateChangeUtils
    {
    }
}
